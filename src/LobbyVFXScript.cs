/*
 * Spawns one instance of flashVFX at a fixed world position on start, or nothing when no prefab is
 * assigned.
 */
using UnityEngine;

public class LobbyVFXScript : MonoBehaviour
{
    public GameObject flashVFX;

	// Use this for initialization
	void Start()
	{
        var pos = new Vector3( 61f, 50f, 586f );
        if ( flashVFX != null )
        {
            var flashVfxInst = GameObject.Instantiate( flashVFX ) as GameObject;
            flashVfxInst.transform.position = pos;
        }
	}
}
