/*
 * Holds the match-count sprite and reward text of one watermark row.
 */
using UnityEngine;

public class WatermarkContainer : MonoBehaviour
{
	public tk2dSprite MatchCount;
	public tk2dTextMesh RewardText;
}
