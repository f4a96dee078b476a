using System.Collections.Generic;
using UnityEngine;

public class AdminController : MonoBehaviour
{
	public UILogic UI;

	public AdminState State { get; set; }

	private readonly Dictionary<AdminState, AdminPage> pages = new Dictionary<AdminState, AdminPage>();

	void Awake()
	{
		AdminLogger logger = new AdminLogger();
		pages[AdminState.HOME] = new AdminHomePage(this);
		pages[AdminState.GAMEPLAY] = PlatformConstants.GetConfig<MissionAppConfig>() != null ? (AdminPage)new AdminMissionPage(this) : new AdminPickSymbolsPage(this);
		pages[AdminState.INCENTIVE] = new AdminIncentivePage(this);
		pages[AdminState.LOG] = new AdminLogPage(this, logger);
		pages[AdminState.MISC] = new AdminMiscPage(this);
		if (UI == null)
		{
			UI = FindObjectOfType<UILogic>();
		}
	}

	void OnGUI()
	{
		if (State == AdminState.OFF)
		{
			return;
		}
		if (!pages.ContainsKey(State))
		{
			State = AdminState.HOME;
		}
		pages[State].Show();
	}
}
