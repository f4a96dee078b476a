using UnityEngine;

// An animated symbol (a win animation), with its still art beside the animated one, masked to the reel it plays on.
public class SymbolAnimation : MonoBehaviour
{
	public GameObject _staticGameObject;
	public GameObject _animatedGameObject;

	public int MaskId { get; private set; }

	// Each reel's mask has the reel's index as its id; ids from the reel count on are free for overlays.
	public void SetMaskId(int maskId)
	{
		MaskId = maskId;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.material.SetFloat("_StencilRef", maskId);
		}
	}

	public void SetMaskIdToReel(int reelIndex)
	{
		SetMaskId(reelIndex);
	}

	public void MakeStatic()
	{
		if (_staticGameObject != null)
		{
			_staticGameObject.SetActive(true);
		}
		if (_animatedGameObject != null)
		{
			_animatedGameObject.SetActive(false);
		}
	}
}
