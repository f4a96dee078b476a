/*
 * Once, WaitSeconds after start, sets Target active or inactive according to IsActive. A missing
 * Target is ignored.
 */
using UnityEngine;
using System.Collections;

public class SetActiveScript : MonoBehaviour
{
    public bool IsActive;
    public GameObject Target;
    public float WaitSeconds;

    private System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds( WaitSeconds );

        if ( Target != null )
        {
            Target.SetActive( IsActive );
        }
    }
}
