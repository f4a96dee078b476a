/*
 * Draws an in-game admin panel with OnGUI, one page object per AdminState, and shows the page that
 * State selects. Awake builds the pages for this controller. The gameplay page is the mission page
 * when a MissionAppConfig is present, or the symbol-pick page otherwise. The log page gets a
 * logger that all controllers share. OnGUI draws nothing while State is OFF and finds the UILogic
 * lazily on first use.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdminController : MonoBehaviour
{
	public UILogic UI;

	public AdminState State { get; set; }

	/// <summary>
	/// The logger is static and made only once because each new AdminLogger subscribes to
	/// Application.logMessageReceived again, which would record every message twice.
	/// </summary>
	private static AdminLogger logger;
	private readonly Dictionary<AdminState, AdminPage> pages = new Dictionary<AdminState, AdminPage>();

	void Awake()
	{
		if (logger == null)
		{
			logger = new AdminLogger();
		}
		pages[AdminState.HOME] = new AdminHomePage(this);
		pages[AdminState.GAMEPLAY] = PlatformConstants.GetConfig<MissionAppConfig>() != null ? (AdminPage)new AdminMissionPage(this) : new AdminPickSymbolsPage(this);
		pages[AdminState.INCENTIVE] = new AdminIncentivePage(this);
		pages[AdminState.LOG] = new AdminLogPage(this, logger);
		pages[AdminState.MISC] = new AdminMiscPage(this);
	}

	// The admin page opens on a click on the controller's own object; its pages move on from there and close it.
	void Start()
	{
		tk2dUIItem opener = GetComponent<tk2dUIItem>();
		if (opener != null)
		{
			opener.OnClick += () => State = AdminState.HOME;
		}
	}

	void OnGUI()
	{
		if (State == AdminState.OFF)
		{
			return;
		}
		if (UI == null)
		{
			UI = FindObjectOfType<UILogic>();
		}
		// A State with no page registered falls back to HOME instead of failing the lookup below.
		if (!pages.ContainsKey(State))
		{
			State = AdminState.HOME;
		}
		pages[State].Show();
	}
}
