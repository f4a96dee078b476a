/*
 * WaitSeconds after start, sets every FastLineRenderer object under Root to IsActive, including
 * inactive ones, so payline lines can be shown again as well as hidden.
 */
using UnityEngine;
using System.Collections;

using DigitalRuby.FastLineRenderer;

public class SetPaylineAnimationsActiveScript : MonoBehaviour
{
    public bool IsActive;
    public SimpleMachineRoot Root;
    public float WaitSeconds;

    SimpleTransition TransitionToUse;

    private System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(WaitSeconds);

        var lineRenderers = Root.GetComponentsInChildren<FastLineRenderer>( true );

        foreach ( var line in lineRenderers )
        {
            line.gameObject.SetActive( IsActive );
        }
    }
}
