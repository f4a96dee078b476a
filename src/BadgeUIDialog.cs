/*
 * Shows the user's challenge badges in a scrolling grid. Init gathers the badge entries plus the
 * active challenge's entry, places one BadgeUIItem per entry four to a row in ScrollingPanel,
 * sizes the scroll area and logs a view event. The close button, hooked up in Awake, raises
 * OnClose and then closes the dialog.
 */
using System;
using UnityEngine;
using Engine;
using System.Linq;
using System.Collections.Generic;

public class BadgeUIDialog : DialogView
{
	public tk2dUIScrollableArea ScrollingArea;
	public GameObject ScrollingPanel;
	public BadgeUIItem BadgeUIItemPrefab;
	public GameObject Backing;
	public GameObject TopMask;
	public GameObject BottomMask;
	public GameObject Title;
	public tk2dTextMesh ComingSoonText;
	public tk2dUIItem CloseButton; 

	private List<ChallengeData> ChallengeDataList;
	
	public event Action OnClose;
	
	void Awake()
	{
		CloseButton.OnClick += CloseButton_OnClick;
	}
	
	void Start () {
		
	}
	
	public void Init(string source)
	{
		ChallengeDataList = new List<ChallengeData>();

		Dictionary<string, ChallengeData> completedChallenges = ChallengeManager.Instance.GetBadges(UserManager.Instance.User.Challenges);

		foreach (KeyValuePair<string, ChallengeData> completed in completedChallenges)
		{
			ChallengeDataList.Add(completed.Value);
		}

		// The active challenge is added only when it is not already a completed badge. Because it
		// is appended last, the reverse below moves it to the front of the grid.
		if (ChallengeManager.Instance.ActiveChallenge != null && !ChallengeDataList.Contains(UserManager.Instance.User.Challenges[ChallengeManager.Instance.ActiveChallenge.Key]))
		{
			ChallengeDataList.Add (UserManager.Instance.User.Challenges[ChallengeManager.Instance.ActiveChallenge.Key]);
		}

		ChallengeDataList.Reverse();

		float backingOffset = 0f;

		if (ChallengeManager.Instance.ActiveChallenge == null)
		{
			ComingSoonText.gameObject.SetActive(true);

			// With no active challenge, the coming-soon text takes the top, so every badge row
			// shifts down 40 units.
			backingOffset = -40f;
		}
		else
		{
			ComingSoonText.gameObject.SetActive(false);
			backingOffset = 0f;
		}

		int row = 0;
		int badgeGap = 20;

		float badgeWidth = 110 + badgeGap;
		float badgeHeight = 110 + badgeGap;
		int max = 4;

		// Cells are 130 wide (110 plus the 20 gap), so the four columns sit at -195, -65, 65 and
		// 195, centred on zero.
		float startX = -badgeWidth * 1.5f;

		int col = 0;

		foreach (ChallengeData data in ChallengeDataList)
		{
			BadgeUIItem item = (BadgeUIItem)Instantiate(BadgeUIItemPrefab, Vector3.zero, Quaternion.identity);
			item.transform.parent = ScrollingPanel.transform;
			item.transform.localPosition  = new Vector3(startX + badgeWidth * col, backingOffset + ((float)row * badgeHeight) * -1.0f, -1);
			item.transform.localScale = Vector3.one;
			// row * max + col equals the entry's position in the list.
			item.Init (data, row * max + col);

			col += 1;

			if (col >= max) 
			{
				col = 0;
				row += 1;
			}
		}

		// Counts the rows beyond the first, with a minimum of one. For example, 9 badges give
		// ceil(2.25) - 1 = 2 rows, or 260 units, while 3 badges give 0, raised to 1, or 130 units.
		ScrollingArea.ContentLength = (Mathf.Max((float)Math.Ceiling((float)ChallengeDataList.Count / (float)max) - 1f, 1.0f) * badgeHeight) + backingOffset;

		StatsManager.Instance.LogEvent (
			"challengeBookViewed",
			new Dictionary<string,object>(){
				{"source", source}
			}
		);
	}
	
	public override void Open()
	{
		base.Open();
	}
	
	public override void Close()
	{	
		base.Close();
	}
	
	private void CloseButton_OnClick()
	{
		if (OnClose != null)
		{
			OnClose();
		}

		Close();
	}
}
