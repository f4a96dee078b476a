/*
 * WaitSeconds after start, asks Root's logic which machine is valid for the current user's bet
 * amount and activates that machine's view. Other views are left unchanged.
 */
using UnityEngine;
using System.Collections;

public class SetCorrectMachineActiveScript : MonoBehaviour
{
    public SimpleMachineRoot Root;
    public float WaitSeconds;

    SimpleTransition TransitionToUse;

    private System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(WaitSeconds);
        var CurUser = UserManager.Instance.User;

        var changedMachine = Root.Logic.GetValidMachine( CurUser.BetAmount );

        var feature = Root.GetMachineViewForMachine( changedMachine );


        feature.gameObject.SetActive(true);
    }
}
