/*
 * Each time the grid reports a collapse level that has a config, spawns that level's effect at the
 * game view's position, and destroys every spawned effect when the grid reports completion. It
 * must share a GameObject with CollapsingReelGameView, since Awake finds the view with
 * GetComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollapsingWinVFX : MonoBehaviour
{
	public List<CollapseWinConfig> Levels;
    
	private CollapsingReelGameView GameView {get; set;}
	private List<GameObject> SpawnedVFX {get; set;}

	void Awake()
	{
		SpawnedVFX = new List<GameObject>();
		GameView = GetComponent<CollapsingReelGameView>();
		if (GameView != null && GameView.GridView != null)
		{
			GameView.GridView.CollapseEvent += OnCollapseLevel;
			GameView.GridView.CompleteEvent += OnComplete;
		}
	}
	
	private void OnComplete()
	{
		foreach(var item in SpawnedVFX)
		{
			Destroy(item);
		}
		SpawnedVFX.Clear();
	}

	private void OnCollapseLevel(int level)
	{
		// The first config whose CollapseCount equals the level is used, and levels without one
		// spawn nothing.
		var config = Levels.FirstOrDefault(c => c.CollapseCount == level);
		if (config == null || config.VFX == null)
		{
			return;
		}

		GameObject spawned = Instantiate(config.VFX) as GameObject;
		spawned.transform.position = GameView.transform.position;
		SpawnedVFX.Add(spawned);
	}
}

[Serializable]
public class CollapseWinConfig
{
	public int CollapseCount;
	public GameObject VFX;
}
