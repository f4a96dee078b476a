/*
 * Wires the lobby's VIP controls and decides what a VIP click opens. Start subscribes to purchase
 * completion. Depending on which buttons are assigned and on the VIPLobby experiment, it shows the
 * card button or the lounge button, or falls back to a standalone VIP button whose sprite shows
 * the user's tier. VIPCardButtonClick uses experiments, config and tier to choose a join dialog,
 * an education dialog or the member card. Purchases finishing here, or in the dialogs it queues,
 * refresh the card or button for the new tier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VIPLobbyLogic : MonoBehaviour {
  public VIPLobbyView VIPCardView        = null;
  public tk2dUIItem   VIPCardButton      = null;
  public tk2dSprite   VIPButtonSprite    = null;
  public tk2dTextMesh VIPButtonText      = null;
  public tk2dUIItem   VIPLoungeButton    = null;

  /// <summary>
  /// Optional component on the same object; when absent, no purchase refresh comes from it.
  /// </summary>
  private PurchaseUILogic    PurchaseLogic    { get; set; }

	void Start () {
    PurchaseLogic = GetComponent<PurchaseUILogic>();
    
    if ( PurchaseLogic != null ) {
      PurchaseLogic.OnPurchaseComplete += this.OnPurchaseComplete;
    }
        
    // Without a lounge button Start stops here, so the standalone VIP button is never set up.
    if( VIPLoungeButton == null ) {
      VIPCardView.Initialize(false);
      return;
    } else {
      VIPCardView.Initialize( true );
    }
    
    // The lounge button shows only when the VIPLobby experiment equals 1, and the card button is
    // then hidden in its favour.
    bool showVIPLoungeButton = UserManager.Instance.GetExperiment("VIPLobby") == 1;
        
    VIPLoungeButton.gameObject.SetActive( showVIPLoungeButton );

    if (VIPCardView != null && VIPCardView.VIPCardButton != null && VIPCardView.VIPCardButton.gameObject != null)
    {
        VIPCardView.VIPCardButton.gameObject.SetActive( !showVIPLoungeButton );
        VIPCardView.VIPCardButton.OnClick += this.VIPCardButtonClick;
    }
    else
    {
      if ( showVIPLoungeButton ) {
        // Entering the VIP lobby sets CurrentLobby to -1, which VIPCardButtonClick reads as the
        // VIPLobby source, and stores the page container's x position.
        VIPLoungeButton.OnClick += delegate () { 
          StatsManager.Instance.LogEvent("vipLobbyEnterClick",new Dictionary<string, object>
          {
            {"source","TopUIButton"}
            
          }, false, 0, false, 0);
          UserManager.Instance.User.CurrentLobby = -1;      
          Application.LoadLevel("LobbyLoader");
          Transform pageContainer = GameObject.Find( "PageContainer" ).transform;
          UserManager.Instance.User.LastLobbyPosition = pageContainer.position.x;
        };
      } else if ( VIPCardButton != null ) {
          if (VIPCardView != null && VIPCardView.VIPCardButton != null && VIPCardView.VIPCardButton.gameObject != null)
          {
            VIPCardView.VIPCardButton.gameObject.SetActive( false );
          }
          if (VIPLoungeButton != null && VIPLoungeButton.gameObject != null)
          {
            VIPLoungeButton.gameObject.SetActive( false );
          }

          VIPCardButton.gameObject.SetActive( true );
          VIPCardButton.OnClick += delegate() {
            // The click goes through only when a UILogic exists in the scene.
            UILogic uiLogic = FindObjectOfType<UILogic>();
            if ( uiLogic != null )
            {
              VIPCardButtonClick();
            }
          };
          VIPTier[] vipTiers = PlatformConstants.GetConfig<VIPConfig>().Tiers;
          // The tier index from CalculateVIPTier selects the entry in the configured tier array.
          VIPTier currentTier = vipTiers[ VIPUserEx.CalculateVIPTier( UserManager.Instance.User ) ];
          this.UpdateVIPButton( currentTier );
      }
    }
	}
  
  #region VIP_LOBBY_CARD
  public void VIPCardButtonClick() {
    UXConfig vipUpsellConfig = PlatformConstants.GetConfig<UXConfig>();
    bool piggyUpsell = vipUpsellConfig != null ? vipUpsellConfig.VIPUpsell : false;
    
    // Either of two experiments, or the VIPUpsell config flag, switches to the tier-based flow.
    if (UserManager.Instance.GetExperiment("BigHit_Lobby") == 1 || UserManager.Instance.GetExperiment("VivaVIPPurchaseFlow") == 1 || piggyUpsell)
    {
      int vipTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
      // For example, tier 0 gets the join dialog, tiers 1 and 2 the education dialog, and tier 3
      // or higher the member card.
      if (vipTier == 0)
      {
        this.ShowBecomeMemberDialog();
      }
      else if (vipTier < 3)
      {
        this.ShowEducationDialog();
      } else if (VIPCardView != null) {
        VIPCardView.ShowVIPMemberCard();
      } else {
        UILogic uiLogic = FindObjectOfType<UILogic>();
        // Without a card view, the member dialog opens through UILogic at a fixed position with
        // source lobby.
        uiLogic.ShowVIPMemberDialog( false, new Vector3( -340.0f, 220.0f, 0.0f ), "lobby" );
      }
    }
      else
    {
      string source = "lobby";
      if (UserManager.Instance.User.CurrentLobby == -1)
      {
        source = "VIPLobby";
      }
  
      StatsManager.Instance.LogEvent("VIPOverviewView",new Dictionary<string, object>
      {
          {"source", source}
      }, false, 0, false, 1);
      
      if (VIPCardView != null) {
        VIPCardView.ShowVIPMemberCard();
      } else {
        UILogic uiLogic = FindObjectOfType<UILogic>();
        uiLogic.ShowVIPMemberDialog( false, new Vector3( -340.0f, 220.0f, 0.0f ), "lobby" );
      }
    }
  }

  void OnPurchaseComplete() {
    // Updates the card when its button exists; otherwise updates the standalone button sprite.
    if ( VIPCardView != null && VIPCardView.VIPCardButton != null && VIPCardView.VIPCardButton.gameObject != null ) {
      VIPCardView.UpdateVIPCard( VIPUserEx.CalculateVIPTier( UserManager.Instance.User ) );
    } else if ( VIPButtonSprite != null ) {
      VIPTier[] vipTiers = PlatformConstants.GetConfig<VIPConfig>().Tiers;
      VIPTier currentTier = vipTiers[ VIPUserEx.CalculateVIPTier( UserManager.Instance.User ) ];
      this.UpdateVIPButton( currentTier );
    }
  }
  
  private void UpdateVIPButton( VIPTier tier ) {
    if ( VIPButtonSprite != null && VIPButtonText != null ) {
      // With no tier, the sprite is hidden and the label moves to x 1; any other tier shows the
      // sprite named after it and moves the label to x 8.
      if ( tier.Name == VIPUserEx.VIPLevelNone ) {
        VIPButtonSprite.gameObject.SetActive( false );
        VIPButtonText.transform.localPosition = new Vector3( 1f, 0f, -0.01f );
      } else {
        VIPButtonSprite.gameObject.SetActive( true );
        VIPButtonSprite.SetSprite( tier.Name );
        VIPButtonText.transform.localPosition = new Vector3( 8f, 0f, -0.01f ); 
      }
    }
  }

  void OnDestroy() {
    if (PurchaseLogic != null)
    {
      PurchaseLogic.OnPurchaseComplete -= this.OnPurchaseComplete;
    }
  }
  
  public void ShowBecomeMemberDialog()
  {
    UILogic uiLogic = FindObjectOfType<UILogic>();
    List<PurchasePackage> vipDeals = PlatformConstants.PurchaseManager.GetPackagesForPage("VIPPage");
    // The dialog opens only when VIPPage has packages, otherwise the member card shows directly;
    // the dialog's purchase event routes to OnPurchaseComplete so the tier display updates.
    if (vipDeals != null && vipDeals.Count > 0)
    {
      VIPBecomeMemberDialog dialog = uiLogic.DialogManager.CreateDialog<VIPBecomeMemberDialog>("VIPBecomeMember", "DialogPrefabs/");
      dialog.Init();
      dialog.OnPurchaseComplete += this.OnPurchaseComplete;
      uiLogic.DialogManager.Queue( dialog );
    }
    else
    {
      VIPCardView.ShowVIPMemberCard();
    }
  }
  
  public void ShowEducationDialog()
  {
    UILogic uiLogic = FindObjectOfType<UILogic>();
    List<PurchasePackage> vipDeals = PlatformConstants.PurchaseManager.GetPackagesForPage("VIPPage");
    // Same rule as the join dialog: with no VIPPage packages, the member card is shown instead.
    if (vipDeals != null && vipDeals.Count > 0)
    {
      VIPEducationDialog dialog = uiLogic.DialogManager.CreateDialog<VIPEducationDialog>("VIPEducationDialog", "DialogPrefabs/");
      dialog.Init();
      dialog.OnPurchaseComplete += this.OnPurchaseComplete;
      uiLogic.DialogManager.Queue( dialog );
    }
    else
    {
      VIPCardView.ShowVIPMemberCard();
    }
  }
  #endregion
}
