/*
 * Each time the object is enabled, waits WaitSeconds and then sets Target's active state to
 * IsActive.
 */
using UnityEngine;
using System.Collections;

public class SetActiveOnEnableScript : MonoBehaviour 
{
    public bool IsActive;
    public GameObject Target;
    public float WaitSeconds;

    void OnEnable() 
    {
        StartCoroutine( DoSetActive() );
    }

    System.Collections.IEnumerator DoSetActive()
    {
        yield return new WaitForSeconds(WaitSeconds);

        if( Target != null )
        {
            // Switching an already active target off first makes activation run its disable and
            // enable again.
            if( IsActive && Target.activeSelf )
            {
                Target.SetActive(false);
            }

            Target.SetActive( IsActive );
        }
    }
}
