using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class controlling admin home page
/// </summary>
public class AdminHomePage : AdminPage
{
    #region Constants

    private const string TITLE_TEXT = "Admin Page";

    #endregion

    #region Private Variables

    private List<List<AdminElement>> Rows;

    #endregion

    /// <summary>
    /// Constructor for home page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminHomePage(AdminController controller) : base(controller)
    {
        // Initialize page elements
        Rows = new List<List<AdminElement>>();
        Rows.Add(new List<AdminElement> { new AdminElement(AdminElementType.BUTTON, "Player Data", (element) => 
        {
            Controller.State = AdminState.PLAYER_DATA;
        }),
        new AdminElement(AdminElementType.BUTTON, "Gameplay", (element) =>
        {
        Controller.State = AdminState.GAMEPLAY;
        })});

		Rows.Add(new List<AdminElement> { new AdminElement(AdminElementType.BUTTON, "Experiments", (element) =>
				{
					Controller.State = AdminState.EXPERIMENTS;
				}),
			new AdminElement(AdminElementType.BUTTON, "Ads", (element) =>
				{
					Controller.State = AdminState.ADS;
				})});

		Rows.Add(new List<AdminElement> { new AdminElement(AdminElementType.BUTTON, "Incentives", (element) =>
				{
					Controller.State = AdminState.INCENTIVE;
				}),
				new AdminElement(AdminElementType.BUTTON, "Misc", (element) =>
				{
					Controller.State = AdminState.MISC;
				})});

        Rows.Add(new List<AdminElement> { new AdminElement(AdminElementType.BUTTON, "View Logs", (element) =>
				{
					Controller.State = AdminState.LOG;
				}),
				new AdminElement(AdminElementType.BUTTON, "Scratchers", (element) =>
				{
					Controller.State = AdminState.SCRATCHERS;
				})});

		Rows.Add(new List<AdminElement> { new AdminElement(AdminElementType.BUTTON, "Video Recording", (element) =>
				{
					Controller.State = AdminState.VIDEO_RECORDING;
				})});
		Rows.Add(new List<AdminElement> { new AdminElement(AdminElementType.BUTTON, "Promotion Events", (element) =>
				{
					Controller.State = AdminState.PROMOTION_EVENTS;
				})});
    }

    #region AdminPage Overrides

    protected override string GetTitle()
    {
        return TITLE_TEXT  + "  v" + PlatformConstants.GAME_VERSION;
    }

    protected override void Draw()
    {
        DrawElements(Rows, true);
    }

    #endregion
}
