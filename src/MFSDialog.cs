/*
 * A friend picker for sending gifts. Init fetches the app friends, and Update rebuilds the cells
 * whenever that list has arrived and the search text differs from the text last shown. Each cell
 * sends to its own friend, and the send button sends to every checked cell. A completed send
 * stamps each recipient in the user's PendingGiftSends and saves. Clearing shownSearch then makes
 * the next Update rebuild the list without those recipients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MFSDialog : MonoBehaviour
{
	public FBFriendCell CellPrefab;
	public Transform CellRoot;
	public float CellSpacing = 12f;
	public tk2dUITextInput SearchBox;
	public tk2dUIItem SendButton;

	private readonly List<FBFriendCell> cells = new List<FBFriendCell>();
	private HashSet<string> appFriendIds;
	private string shownSearch;

	public void Init()
	{
		if (SendButton != null)
		{
			// Removing the handler before adding it keeps repeated Init calls from hooking
			// SendToChecked twice.
			SendButton.OnClick -= SendToChecked;
			SendButton.OnClick += SendToChecked;
		}
		// Null keeps Update from drawing until the app friend list arrives.
		appFriendIds = null;
		FacebookManager.Instance.GetAppFriends(friends =>
		{
			appFriendIds = new HashSet<string>(friends.Select(f => f.Id));
			// Null differs from any non-null search text, so the next Update draws the list.
			shownSearch = null;
		});
	}

	void Update()
	{
		string search = SearchBox != null ? SearchBox.Text : string.Empty;
		if (appFriendIds != null && search != shownSearch)
		{
			shownSearch = search;
			ShowFriends(search);
		}
	}

	private void ShowFriends(string search)
	{
		foreach (FBFriendCell cell in cells)
		{
			Destroy(cell.gameObject);
		}
		cells.Clear();
		FBUser me = FacebookManager.Instance.LocalUser;
		if (me == null || me.Friends == null || CellPrefab == null)
		{
			return;
		}
		Dictionary<string, DateTime> sent = UserManager.Instance.User.PendingGiftSends ?? new Dictionary<string, DateTime>();
		foreach (FBUser friend in me.SearchFriends(search))
		{
			DateTime sentAt;
			// Friends without an id are skipped, as are friends sent a gift less than a day ago.
			if (friend.Id == null || sent.TryGetValue(friend.Id, out sentAt) && DateTime.UtcNow - sentAt < TimeSpan.FromDays(1))
			{
				continue;
			}
			FBFriendCell cell = Instantiate(CellPrefab, CellRoot != null ? CellRoot : transform);
			// Cells stack downward CellSpacing apart, so the third cell sits at -2·CellSpacing.
			cell.transform.localPosition = new Vector3(0f, -CellSpacing * cells.Count, 0f);
			// The last argument is true for friends who are not in the app friend set.
			cell.Populate(friend, () => Send(new List<FBFriendCell> { cell }), !appFriendIds.Contains(friend.Id));
			cells.Add(cell);
		}
	}

	private void SendToChecked()
	{
		Send(cells.Where(c => c.IsChecked()).ToList());
	}

	private void Send(List<FBFriendCell> targets)
	{
		FacebookGiftConfig config = PlatformConstants.GetConfig<FacebookGiftConfig>();
		// Only the first configured gift is ever sent. With no gift, or no cell that has a user,
		// nothing is sent.
		OpenGraphGift gift = config != null ? config.Gifts.FirstOrDefault() : null;
		string[] ids = targets.Where(c => c.User != null).Select(c => c.User.Id).ToArray();
		if (gift == null || ids.Length == 0)
		{
			return;
		}
		FacebookManager.Instance.SendGift(gift.ObjectId, gift.Message, ids, gift.Title, gift.Data, () =>
		{
			Engine.User user = UserManager.Instance.User;
			if (user.PendingGiftSends == null)
			{
				user.PendingGiftSends = new Dictionary<string, DateTime>();
			}
			foreach (string id in ids)
			{
				user.PendingGiftSends[id] = DateTime.UtcNow;
			}
			UserManager.Instance.Save(true);
			shownSearch = null;
		});
	}
}
