// Stand-in for 2D Toolkit: a scrollable area: its scroll position (0..1) places the content container along its axis.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes
	{
		XAxis,
		YAxis
	}

	public GameObject contentContainer;
	public Axes scrollAxes = Axes.YAxis;
	[SerializeField]
	private float contentLength = 1f;
	[SerializeField]
	private float visibleAreaLength = 1f;
	[SerializeField]
	private float pageSize = 1f;
	private float percent;

	// Raised with the page (PageSize apart) that the content comes to rest on.
	public event System.Action<int> OnPageLanded;

	public float ContentLength
	{
		get { return contentLength; }
		set
		{
			contentLength = value;
			PlaceContent();
		}
	}

	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set
		{
			visibleAreaLength = value;
			PlaceContent();
		}
	}

	public float PageSize
	{
		get { return pageSize; }
		set { pageSize = value; }
	}

	public float Value
	{
		get { return percent; }
		set
		{
			SetScrollPercentWithoutEvent(value);
			if (OnPageLanded != null)
			{
				OnPageLanded(Mathf.RoundToInt(percent * Mathf.Max(0f, contentLength - visibleAreaLength) / pageSize));
			}
		}
	}

	public void SetScrollPercentWithoutEvent(float newScrollPercent)
	{
		percent = Mathf.Clamp01(newScrollPercent);
		PlaceContent();
	}

	private void PlaceContent()
	{
		if (contentContainer == null)
		{
			return;
		}
		float offset = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
		Vector3 pos = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.XAxis)
		{
			pos.x = -offset;
		}
		else
		{
			pos.y = offset;
		}
		contentContainer.transform.localPosition = pos;
	}
}
