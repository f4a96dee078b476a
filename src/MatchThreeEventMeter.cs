/*
 * Unity meter for the match-three event. Init hides every fill object, and each FillNext shows the
 * next hidden one in list order, doing nothing once all are shown. SetAmount writes the winnings
 * text.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchThreeEventMeter : MonoBehaviour
{
    public string assetName;
    
    public tk2dSprite title;
    
    public tk2dSprite meterBG;
    
    public tk2dTextMesh winnings;
    
    public List<GameObject> fill = new List<GameObject>();
    
    public void FillNext()
    {
        foreach (GameObject g in fill)
        {
            if (!(g.activeSelf)) 
            {
                g.SetActive(true);
                break;
            }
        }
    }
    
    public void Init()
    {
        fill.ForEach(f => f.SetActive(false));
    }

    public void SetAmount(string amount)
    {
        winnings.text = amount;
    }
}
