/*
 * Shows a login banner or a gift banner in a lobby carousel slot, logs a banner click event tagged
 * with the slot's source for either one, and swaps to the gift banner once the Facebook SDK
 * reports a logged-in user.
 */
using System;
using Facebook.Unity;
using UnityEngine;

public class FacebookCarouselLogic : FacebookLobbyLogic
{
    public tk2dSprite LoginSprite;

    public tk2dSprite GiftSprite;
    private bool needSwitch = true;

    /// <summary>
    /// Starts with the login banner shown and the gift banner hidden, then switches at once if the
    /// user is already logged in; Update repeats the check every frame, so a later login swaps them
    /// too.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (this.LoginSprite != null)
        {
            this.LoginSprite.gameObject.SetActive(true);
            this.LoginSprite.gameObject.GetComponent<tk2dUIItem>().OnClick += (Action) (() => StatsManager.Instance.LogEvent("LobbyBannerClick", new System.Collections.Generic.Dictionary<string, object>()
            {
                {
                    "source",
                    "FacebookCarouselPrefab_Login"
                }
            }, false, 0L, false, 0.0));
        }
        if (this.GiftSprite != null)
        {
            this.GiftSprite.gameObject.SetActive(false);
            this.GiftSprite.gameObject.GetComponent<tk2dUIItem>().OnClick += (Action) (() => StatsManager.Instance.LogEvent("LobbyBannerClick", new System.Collections.Generic.Dictionary<string, object>()
            {
                {
                    "source",
                    "FacebookCarouselPrefab_Gift"
                }
            }, false, 0L, false, 0.0));
        }
        this.IsLoggedIn(FB.IsLoggedIn && this.needSwitch);
    }

    public void Update()
    {
        this.IsLoggedIn(FB.IsLoggedIn && this.needSwitch);
    }

    /// <summary>
    /// A false argument does nothing, and this method never shows the login banner again.
    /// </summary>
    private void IsLoggedIn(bool switchBanner)
    {
        if (!switchBanner)
            return;
        if (this.LoginSprite != null)
            this.LoginSprite.gameObject.SetActive(false);
        if (this.GiftSprite != null)
            this.GiftSprite.gameObject.SetActive(true);
    }
}
