/*
 * Blinks VFX on and off. It waits a random time between minTime and maxTime, activates VFX for
 * VFXDuration, then deactivates it and picks a new wait and, optionally, a new position. time
 * counts up each frame, and Activated says which of the two phases comes next.
 */
using UnityEngine;

public class SpawnVFXRandomTimeScript : MonoBehaviour
{
	public GameObject VFX;
	public float minTime = 0.0f;
	public float maxTime = 0.0f;

	public float minX = 0.0f;
	public float minY = 0.0f;
	public float maxX = 0.0f;
	public float maxY = 0.0f;

	public float VFXDuration = 0.0f;

	private float time = 0.0f;
	private float spawnTime = 0.0f;

	private bool Activated = true;

	void Start()
	{
		SetRandomTime();
		MaybeSetRandomPos();
		// Starting at minTime shortens the first wait. For example, with min 2 and max 5 a roll of
		// 3 fires after 1 s.
		time = minTime;
	}
	
	// Update is called once per frame
	void Update()
	{
		time += Time.deltaTime;	
		if( time >= spawnTime )
		{
			if( Activated )
			{
				ActivateObject();
				SetClearTime();
			}
			else
			{
				DeActivateObject();
				SetRandomTime();
				MaybeSetRandomPos();
			}

		}
	}
	
	void ActivateObject()
	{
		if( VFX != null )
		{
			time = 0.0f;
			VFX.SetActive( true );
			Activated = false;
		}
	}
	
	void DeActivateObject()
	{
		if( VFX != null )
		{
			time = 0.0f;
			VFX.SetActive( false );
			Activated = true;
		}
	}

	void SetRandomTime()
	{
		spawnTime = Random.Range( minTime, maxTime );
	}

	void MaybeSetRandomPos() 
	{
		// The position is randomized only when some bound is nonzero. The z coordinate is kept.
		bool ShouldSetRandomPos = (minX != 0.0f || maxX != 0.0f || minY != 0.0f || maxY != 0.0f);
		if( ShouldSetRandomPos )
		{
			var randomX = Random.Range( minX, maxX );
			var randomY = Random.Range( minY, maxY );

			VFX.transform.position = new Vector3( randomX, randomY, VFX.transform.position.z );
		}

	}

	void SetClearTime()
	{
		spawnTime = VFXDuration;
	}
}
