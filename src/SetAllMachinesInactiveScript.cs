/*
 * WaitSeconds after start, hides Root's main machine view and the view of each of its secondary
 * machines. Root must be assigned.
 */
using UnityEngine;
using System.Collections;

public class SetAllMachinesInactiveScript : MonoBehaviour
{
    public SimpleMachineRoot Root;      
    public float WaitSeconds;

    SimpleTransition TransitionToUse;

    private System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(WaitSeconds);

        Root.MainMachineView.gameObject.SetActive(false);
       

        foreach( var machine in Root.SecondaryMachines)
        {
            var machineView = machine.View;
            machineView.gameObject.SetActive(false);
        }
    }
}
