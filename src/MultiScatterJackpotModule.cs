/*
 * A component that exposes a reward text mesh and an audio clip.
 */
using UnityEngine;

public class MultiScatterJackpotModule : MonoBehaviour
{
	public tk2dTextMesh RewardText;
	public AudioClip Sound;
}
