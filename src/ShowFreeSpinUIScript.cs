/*
 * After an optional delay, finds the machine root and reads the bet resource name of the machine
 * used in the last spin. If the user's resource of that name is anything other than Credits, each
 * secondary machine with a SimpleMachineView gets the freespin button state and the resource count
 * as a whole number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using Engine;

public class ShowFreeSpinUIScript : MonoBehaviour
{
    public bool Visible;
    public float DelaySeconds;

    private System.Collections.IEnumerator Start()
    {
        if( DelaySeconds > 0 )
            yield return new WaitForSeconds( DelaySeconds );

        var root = FindObjectOfType<SimpleMachineRoot>();

        if ( root == null )
        {
            yield break;
        }
        var User =  UserManager.Instance.User;
        string freeSpinResourceName = root.LastSpinResult.PreviousMachine.GetBetResourceName();
        foreach ( var machine in root.SecondaryMachines )
        {
            var machineView = machine.View;
            if ( machineView is SimpleMachineView )
            {
                var res = User.GetResource( freeSpinResourceName );

                // A Credits resource leaves the button state and the count unchanged.
                if ( res.Name != "Credits" )
                {
                    machineView.Root.ButtonStateOverride = "freespin";
                    int numResources = (int)res.Count;
                    (machineView as SimpleMachineView).UpdateFreespinCount(numResources);
                }
            }
        }

    }
}
