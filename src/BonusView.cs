/*
 * Inspector fields that every bonus screen shares: machine name, config asset and game logic.
 */
using UnityEngine;
using Holoville.HOTween;

public class BonusView : ScreenBehavior
{
    public string MachineName;
    public TextAsset ConfigAsset;
    public GameLogic GameLogic;
}
