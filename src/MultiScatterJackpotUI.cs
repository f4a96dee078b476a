using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attach this script to control prefab references via the Unity Inspector
/// </summary>
public class MultiScatterJackpotUI : MonoBehaviour
{
	public List<MultiScatterJackpotModule> JackpotModules;
	public GameObject WinGraphic;
	public GameObject JackpotModuleGlowVFX;
	/// <summary>
	/// Read by the setup script to choose the top or side layout.
	/// </summary>
	public bool UseTopView = true;
}
