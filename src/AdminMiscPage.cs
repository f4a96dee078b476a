using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;


/// <summary>
/// Miscellaneous Admin Page
/// 
/// Contains random admin shortcuts
/// </summary>
public class AdminMiscPage : AdminPage {
    #region Constants

    private const string MISC_TITLE = "Misc";

    #endregion

    #region Private Variables

    private List<List<AdminElement>> Rows;
    private bool BundleTrackerEnabled = false;

    #endregion

    /// <summary>
    /// Constructor for misc page
    /// </summary>
    /// <param name="controller">page controller</param>
    public AdminMiscPage(AdminController controller) : base(controller) 
    {
        Rows = new List<List<AdminElement>>();

        Rows.Add(new List<AdminElement>
        {
            new AdminElement(AdminElementType.BUTTON, "Clear Asset Cache", (element) =>
            {
                UnityEngine.Caching.CleanCache();
            }),
			new AdminElement(AdminElementType.BUTTON, "CLEAR ALL CACHES AND QUIT", (element) =>
				{
					Caching.CleanCache();
					System.IO.File.Delete (Application.persistentDataPath + "/Bundles.bytes");
					System.IO.File.Delete (Application.persistentDataPath + "/Game.bytes");
					Application.Quit ();
				})
        });
		
		
        Rows.Add(new List<AdminElement>
        {
            new AdminElement(AdminElementType.BUTTON, "Toggle Download Text HUD (" + (BundleTrackerEnabled ? "On" : "Off") + ")", (element) =>
            {
                element.Text = "Toggle Download Text HUD (" + (BundleTrackerEnabled ? "On" : "Off") + ")";
            }),
            new AdminElement(AdminElementType.BUTTON, "Toggle Bad Receipt (" + (PlatformConstants.PurchaseManager.PaymentPlatform.forceBadReceiptDebugFlag ? "On" : "Off") + ")", (element) =>
            {
                PlatformConstants.PurchaseManager.ToggleBadReceipt();
                element.Text = "Toggle Bad Receipt (" + (PlatformConstants.PurchaseManager.PaymentPlatform.forceBadReceiptDebugFlag ? "On" : "Off") + ")";
            }),
				new AdminElement(AdminElementType.BUTTON, "Throw Exception", (element) =>
					{
						throw new System.Exception("Test Exception");
					})
        });


		Rows.Add(new List<AdminElement>
			{
				new AdminElement(AdminElementType.BUTTON, "Memory Crash", (element) =>
					{
						
						for ( int i = 0; i < 10000; i++ )
						{
							memSpamUsers.Add(new User());
						}
					})
			});
		
		
		
		Rows.Add(new List<AdminElement>
			{
				new AdminElement(AdminElementType.BUTTON, "Memory Crash", (element) =>
					{
						for ( int i = 0; i < 10000; i++ )
						{
							memSpamUsers.Add(new User());
						}
					}),
				new AdminElement(AdminElementType.BUTTON, "WWW Crash", (element) =>
					{
						
						for ( int i = 0; i < 500; i++ )
						{
							WWW www = WWW.LoadFromCacheOrDownload("http://content-staging.example/ClassicSlots/Content/CrossVersionChallengesConfig/V_1.0/CrossVersionChallengesConfig.txt", wwwCount++);
							www.Dispose();
							
							WWW www2 = WWW.LoadFromCacheOrDownload("http://content-staging.example/ClassicSlots/Content/1.33.0/iOS/3x3_1lm_diceandcrowns.unity3d", wwwCount++);
							www2.Dispose();
						}
					}),
				new AdminElement(AdminElementType.BUTTON, "WWW Crash 2", (element) =>
					{
						for ( int i = 0; i < 500; i++ )
						{
							UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get("http://content-staging.example/ClassicSlots/Content/CrossVersionChallengesConfig/V_1.0/CrossVersionChallengesConfig.txt");
							www.Send();
							www.Dispose();
							
							UnityEngine.Networking.UnityWebRequest www2 = UnityEngine.Networking.UnityWebRequest.GetAssetBundle("http://content-staging.example/ClassicSlots/Content/1.33.0/iOS/3x3_1lm_diceandcrowns.unity3d", (UInt32)(wwwCount++));
							www2.Send();
							www2.Dispose();
						}
					})
			});
    }

    #region AdminPage Overrides

    protected override string GetTitle()
    {
        return MISC_TITLE;
    }

    protected override void Draw()
    {
        GameObject bundleTrackerGO = GameObject.Find("BundleTracker");
        BundleTracker bundleTracker = (BundleTracker)bundleTrackerGO.GetComponent<BundleTracker>();
        GUIText text = (GUIText)bundleTracker.GetComponent<GUIText>();
        BundleTrackerEnabled = text.enabled;

        DrawElements(Rows, true);
    }

    #endregion
	
	
	List<User> memSpamUsers = new List<User>();
	List<WWW> toDispose = new List<WWW>();
	int wwwCount = 0;
	
	
}
