/*
 * After an optional delay, shows or hides the current slot machine UI, and the tournament window's
 * parent when there is one, according to Visible. Nothing happens if no UILogic or machine UI
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using Engine;

public class ShowMachineUIScript : MonoBehaviour
{
    public bool Visible;
    public float DelaySeconds;

    private System.Collections.IEnumerator Start()
    {
        if( DelaySeconds > 0 )
            yield return new WaitForSeconds( DelaySeconds );

        var UI = FindObjectOfType<UILogic>();

        if ( UI == null )
        {
            yield break;
        }
        if ( UI.CurrentSlotMachineUI == null )
        {
            yield break;
        }

        UI.CurrentSlotMachineUI.gameObject.SetActive( Visible );

        if( UI.TournamentWindow != null )
        {
        	// The window's container is toggled, not the window itself.
        	var tournamentWindowContainer = UI.TournamentWindow.transform.parent;
            if (tournamentWindowContainer != null)
            tournamentWindowContainer.gameObject.SetActive(Visible);
        }

    }


}
