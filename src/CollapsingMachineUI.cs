/*
 * Holds the scene references for a machine's buttons, credit and win counters, level bar and bet
 * view. On Awake it points every tk2dCameraAnchor at the first orthographic camera and records the
 * middle-right and middle-left anchors for other views to use. SymbolPair and BuffPair pair a name
 * with a prefab for inspector lists.
 */
using System;
using System.Linq;
using Engine;
using UnityEngine;

[Serializable]
public class SymbolPair {
	public string Name;
	public CollapsingSymbol Prefab;
}

[Serializable]
public class BuffPair {
	public string Name;
	public CollapsingCellBuffView Prefab;
}

public class CollapsingMachineUI : MonoBehaviour
{
	public tk2dUIItem SpinButton;
	public tk2dUIItem LobbyButton;
	public tk2dUIItem MenuButton;
	public CreditAmountTarget CreditCounter;
	public CreditAmountTarget WinCounter;
	public LevelView LevelBar;
	public BetAmountView BetView;

	public GameObject LeftAnchor { get; private set; }
	public GameObject RightAnchor { get; private set; }

	private void Awake()
	{
		// If there is no orthographic camera, no anchor is touched and both anchor properties stay
		// null. If several anchors share a point, the last one found is kept.
		var mainCamera = Camera.allCameras.FirstOrDefault(c => c.orthographic);
		if (mainCamera != null)
		{
			var anchors = UnityEngine.Object.FindObjectsOfType<tk2dCameraAnchor>();
			foreach (var anchor in anchors)
			{
				anchor.AnchorCamera = mainCamera;
				if (anchor.AnchorPoint == tk2dBaseSprite.Anchor.MiddleRight)
				{
					RightAnchor = anchor.gameObject;
				}	
				else if (anchor.AnchorPoint == tk2dBaseSprite.Anchor.MiddleLeft)
				{
					LeftAnchor = anchor.gameObject;
				}	
			}
		}
	}
}
