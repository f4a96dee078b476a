/*
 * Lists gift cells, stacked downward, for pending Facebook requests, and grants each one when it
 * is accepted. Populate clears the old cells and stores the callbacks. When the user can get the
 * rocket gift, it first adds a cell with no request. Accepting a cell with no request grants the
 * bundle's gift at once. Otherwise the request is redeemed, and the callback deletes it. Opened
 * removes the cell, restacks the rest and reports how many remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBGiftInbox : MonoBehaviour
{
	private const string GiftId = "BasicGift";

	public FBGiftCell CellPrefab;
	public Transform CellRoot;
	public float CellSpacing = 12f;
	public tk2dUIItem AcceptAllButton;
	public tk2dUIItem SendGiftButton;

	private readonly List<FBGiftCell> cells = new List<FBGiftCell>();
	private Action onSendGift;
	private Action<int> onGiftOpened;

	void Awake()
	{
		if (AcceptAllButton != null)
		{
			// Iterates over a copy because each accept may remove its cell from the list.
			AcceptAllButton.OnClick += () => new List<FBGiftCell>(cells).ForEach(Accept);
		}
		if (SendGiftButton != null)
		{
			SendGiftButton.OnClick += () =>
			{
				if (onSendGift != null)
				{
					onSendGift();
				}
			};
		}
	}

	public void ClearDisplay()
	{
		foreach (FBGiftCell cell in cells)
		{
			Destroy(cell.gameObject);
		}
		cells.Clear();
	}

	public void Populate(List<FBRequest> requests, List<FBUser> friends, Action sendGift, Action<int> giftOpened)
	{
		ClearDisplay();
		onSendGift = sendGift;
		onGiftOpened = giftOpened;
		if (UserManager.Instance.CanGetGiftFromRocket())
		{
			AddCell(null, null);
		}
		foreach (FBRequest request in requests)
		{
			// Uses the matching friend record when one is found, else the request's own sender; a
			// null sender gives a null friend.
			FBUser friend = request.From == null ? null : friends.Find(f => f.Id == request.From.Id) ?? request.From;
			AddCell(request, friend);
		}
	}

	private void AddCell(FBRequest request, FBUser friend)
	{
		if (CellPrefab == null)
		{
			return;
		}
		FBGiftCell cell = Instantiate(CellPrefab, CellRoot != null ? CellRoot : transform);
		// Each cell sits CellSpacing below the one before; with spacing 12, the third cell is at y
		// = -24.
		cell.transform.localPosition = new Vector3(0f, -CellSpacing * cells.Count, 0f);
		cell.Populate(request, friend);
		tk2dUIItem button = cell.GetComponentInChildren<tk2dUIItem>();
		if (button != null)
		{
			button.OnClick += () => Accept(cell);
		}
		cells.Add(cell);
	}

	private void Accept(FBGiftCell cell)
	{
		// Ignores cells that were already opened.
		if (!cells.Contains(cell))
		{
			return;
		}
		FBRequest request = cell.Request;
		if (request == null)
		{
			Engine.User user = UserManager.Instance.User;
			user.UpdateResource(user.LastBundleConfig.GetGift(GiftId));
			UserManager.Instance.ClaimedGiftFromRocket();
			UserManager.Instance.Save(true);
			Opened(cell);
			return;
		}
		UserManager.Instance.RedeemRequest(request.Id, GiftId, () =>
		{
			FacebookManager.Instance.DeleteRequest(request.Id);
			UserManager.Instance.Save(true);
			Opened(cell);
		});
	}

	private void Opened(FBGiftCell cell)
	{
		cells.Remove(cell);
		if (cell != null)
		{
			Destroy(cell.gameObject);
		}
		// Restacks the remaining cells from the top to close the gap.
		for (int i = 0; i < cells.Count; i++)
		{
			cells[i].transform.localPosition = new Vector3(0f, -CellSpacing * i, 0f);
		}
		if (onGiftOpened != null)
		{
			onGiftOpened(cells.Count);
		}
	}
}
