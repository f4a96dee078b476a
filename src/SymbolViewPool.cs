/*
 * A lazily created singleton that recycles SymbolView objects. ReleaseSymbolView resets and
 * deactivates a view and queues it, and GetSymbolView hands queued views back before it
 * instantiates new ones. It also holds a shared ExpValue, and changes to it are announced through
 * ExpValueChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class SymbolViewPool
{

	private SymbolViewPool()
	{
		this.Available = new Queue<SymbolView>();
	}

	private static SymbolViewPool instance;
    public static SymbolViewPool Instance
    {
        get { return instance ?? (instance = new SymbolViewPool()); }
    }

	public double ExpValue;

	private Queue<SymbolView>Available;


	/// <summary>
	/// A queued view is reused whatever prefab is passed; the prefab only matters when the queue is
	/// empty.
	/// </summary>
	public SymbolView GetSymbolView(SymbolView symbolViewPrefab)
	{
		if(this.Available.Count > 0)
		{
			var view = this.Available.Dequeue();
			// Destroyed Unity objects compare equal to null, so such entries are discarded and the
			// next queued one is tried.
			if(view == null)
			{
				return GetSymbolView(symbolViewPrefab);
			}
			else
			{
				view.gameObject.SetActive(true);
				return view;
			}
		}
		else
		{
			var go = (GameObject)Object.Instantiate(symbolViewPrefab.gameObject,Vector3.zero,Quaternion.identity);
			return go != null ? go.GetComponent<SymbolView>() : null;
		}
	}

	public void FlushAvailable()
	{
		if(this.Available != null)
		{
			while(this.Available.Count > 0)
			{
				var view = this.Available.Dequeue();
				if(view != null)
				{
					Object.Destroy(view.gameObject);
				}
			}
			this.Available.Clear();
		}
	}

	public void ReleaseSymbolView(SymbolView view)
	{
		// The view is detached and reset before deactivation, so a reused view starts at the
		// origin with no parent.
		view.transform.parent = null;
		view.transform.position = Vector3.zero;
		view.transform.rotation = Quaternion.identity;
		view.transform.localPosition = Vector3.zero;
		view.transform.localRotation = Quaternion.identity;
		// Reset to -1 so no reel or sticky index carries over into the view's next use.
		view.CurrentReelIndex = -1;
		view.CurrentStickyPos = -1;
		view.gameObject.SetActive(false);

		view.SetParts(0, 0, 0);
		view.SetSwappedParts(0, 0, 0);
		view.SwappedSymbol = null;
		view.Symbol = null;

		view.SymbolBGName = null;


		Available.Enqueue(view);
	}

	public event System.Action ExpValueChanged;

	/// <summary>
	/// Assigns ExpValue and notifies subscribers even when the value has not changed.
	/// </summary>
	public void ChangeExpValue(double value)
	{
		this.ExpValue = value;
		if(this.ExpValueChanged != null)
		{
			this.ExpValueChanged();
		}
	}

}
