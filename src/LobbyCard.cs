/*
 * Drives one slot-machine card in the lobby grid: Populate fills it from a bundle description and
 * lobby item, choosing artwork, tags, lock visuals, VIP tier, mastery pips, min bet and favorites
 * state, and FixedUpdate then keeps jackpot text and lock icons current every physics step. Clicks
 * on an unlocked card fire OnClick with the bundle, while locked cards open the VIP panel or flip
 * over for StayFlippedSeconds to show their unlock requirement. Special promo items bypass that
 * path and open a sales or game-event dialog. PlayUnlockAnimation sets m_unlocking, which stops
 * the flip-back and the per-step lock refresh until the unlock sequence ends. Download-progress
 * state and the loaders table come from the DownloadableLobbyCard base.
 */
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using RTTournaments;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This script handles all logic for a lobby cards.
/// </summary>
public class LobbyCard : DownloadableLobbyCard
{
    #region Enums
    /// <summary>
    /// Aliases share values with earlier members: Default equals Standard (0), CanClaimVIP equals
    /// VIP (4), and NewVIP follows on as 5, which ShowAsVIP then reuses. Any check against VIP also
    /// matches CanClaimVIP, and any check against NewVIP also matches ShowAsVIP.
    /// </summary>
    public enum CardState
    {
        Standard,
        New,
        Featured,
        FeaturedPointer,
        VIP,
        Default = Standard,
        ShowAsVIP = NewVIP,
        CanClaimVIP = VIP,
        NewVIP
    }
    #endregion

    #region Constants
    /// <summary>
    /// CanShowLock compares Bundle.Name with this same text, so a "ComingSoon" card never shows a
    /// lock.
    /// </summary>
    public static string ComingSoonCard = "ComingSoon";

    #endregion

    #region Properties
    /// <summary>
    /// Set only by Populate; until then it is null, and CanShowLock and FixedUpdate treat a null
    /// bundle as nothing to lock or update.
    /// </summary>
    public BundleDescription Bundle { get; protected set; }
    /// <summary>
    /// Invoked with Bundle by FireClickEvent, so subscribers only hear clicks on unlocked cards or
    /// calls to OnClickExternal.
    /// </summary>
    public Action<Engine.BundleDescription> OnClick { get; set; }
    protected bool IsProgressive { get; set; }
    protected bool IsHighRoller { get; set; }
    /// <summary>
    /// Derived from GameLogic.IsHighRoller in Populate and used only to toggle HighRollerTag.
    /// </summary>
    public bool IsFeaturedMachine;
    public tk2dUIItem Button;
    public tk2dSprite Image;
    public tk2dBaseSprite TintableBorder;
    public GameObject LockIcon;
    public tk2dTextMesh LevelText;
    public tk2dTextMesh LevelTextVIP;
    public GameObject RemoteDownloadIcon;
    public tk2dTextMesh MiniJackpotText;
    public tk2dTextMesh MajorJackpotText;
    public tk2dTextMesh GrandJackpotText;
    public GameObject DisableForProgressives;
    public GameObject EnableForProgressives;
    public GameObject JackpotDisplayGUI;
    public GameObject HighRollerTag;
    public GameObject NewTag;
    public GameObject ProgressiveTag;
    public GameObject FeaturedTag;
    public GameObject PayToUnlock;
    public GameObject LevelUnlock;
    public GameObject VIPLockFront;
    public GameObject VIPLockBack;
    public tk2dSprite VIPSpriteFront;
    public tk2dTextMesh VIPTierFront;
    public tk2dSprite VIPSpriteBack;
    public tk2dTextMesh VIPTierBack;
    public tk2dTextMesh DescriptionText;
    public tk2dTextMesh AlternativeLevelUnlockText;
    public tk2dTextMesh AlternativePriceUnlockText;
    public tk2dTextMesh PurchaseLevelUnlockText;
    public tk2dTextMesh DynamicMinBet;
    public GameObject DeluxeNewVFX;
    public GameObject DeluxeDefaultVFX;
    /// <summary>
    /// Assigned by Populate; VIP and NewVIP switch the card to VIP lock visuals and add the
    /// VIP-point requirement to IsUnlocked.
    /// </summary>
    public CardState State { get; private set; }
    /// <summary>
    /// Resolved in Populate from the lobby item's tier index, with tier 0 as the fallback for a
    /// zero or out-of-range index.
    /// </summary>
    public VIPTier VIPTier { get; private set; }
    /// <summary>
    /// Player level needed to unlock; compared with the user's LevelNum in
    /// IsLevelRequirementSatisfied.
    /// </summary>
    public int Level { get; private set; }
    public int Column { get; set; }
    /// <summary>
    /// True from the start of a flip until the return tween ends, and also cleared directly by
    /// ResetCard and UnlockAnimation; Flip ignores calls while it is set.
    /// </summary>
    public bool IsFlipped { get; protected set; }
    /// <summary>
    /// At most one selection effect exists at a time: OnDown replaces any earlier instance, and
    /// OnUp or OnDisable destroy it.
    /// </summary>
    protected GameObject SelectVFXInstance { get; set; }
    /// <summary>
    /// When false, a locked non-VIP card does nothing on click beyond logging the click.
    /// </summary>
    public bool FlipIfLocked;
    /// <summary>
    /// Seconds the card stays showing its back before Flip's second tween rotates it home.
    /// </summary>
    public const float StayFlippedSeconds = 4f;
    public AudioClip LockedSound;
    public GameObject SelectVFXPrefab;
    public CardSize Size { get; private set; }
    /// <summary>
    /// Set from Populate's forceUnlock argument; when true CanShowLock returns false whatever the
    /// player's level or VIP points.
    /// </summary>
    protected bool ForceUnlocked { get; set; }
    public GameObject ShineVFX;


    /// <summary>
    /// Prefab spawned as a child during UnlockAnimation; the spawned copy is kept in effect.
    /// </summary>
    public GameObject VFX;
    private GameObject effect;

    /// <summary>
    /// Found once in Start by scene search; the sales and promo dialogs go through it.
    /// </summary>
    private UILogic m_uiLogic;
    /// <summary>
    /// Called with this card's transform when an unlock animation asks to scroll the card into
    /// view.
    /// </summary>
    public Action<Transform> CenterOn { get; set; }

    public GameObject MachineEventBadge;
    public tk2dSprite MachineEventBadgeBack;
    public tk2dSprite MachineEventBadgeFront;

    /// <summary>
    /// Each set is a named group of level pips; Populate shows only the set whose name matches the
    /// player's mastery level for this machine.
    /// </summary>
    public List<MachineMasterySet> MasterySetLevels;

    public tk2dUIItem FavoritesButton;
    public tk2dSprite FavoritesPlusSprite;
    public tk2dSprite FavoritesHeartSprite;

    protected int vipTier;

    //added for promo card
    public bool IsPromo = false;

    #endregion

    #region Unity
    /// <summary>
    /// Hooks the card's own tk2dUIItem press, release and click events, and shows the favorites
    /// button only for the two experiment variants tested below.
    /// </summary>
    void Start()
    {
        if (ShineVFX != null)
        {
            // Shine starts hidden; Shine() turns it on for a few seconds.
            ShineVFX.SetActive(false);
        }

        tk2dUIItem button = this.GetComponent<tk2dUIItem>();
        if (button != null)
        {
            button.OnDown += this.OnDown;
            button.OnUp += this.OnUp;
            button.OnClick += this.OnClickInternal;
        }

        m_uiLogic = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));

        // Ensure favorites button is correctly enabled/disabled
        if (FavoritesButton != null)
        {
            // A/B test variant or Big Hit Lobbby Master Variant 2
            if (UserManager.Instance.GetExperiment("VideoSlotsIntro") > 0 ||
                UserManager.Instance.GetExperiment("BigHitLobbyMaster") == 2)
            {
                FavoritesButton.OnClick += FavoritesButton_OnClick;
                FavoritesButton.gameObject.SetActive(true);
                // Marks the plus sprite according to the current favorites list as soon as the
                // button becomes visible.
                UpdateFavoritesButton();
            }
            else
            {
                FavoritesButton.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Reading this property has a side effect: it hides the favorites button each time, before
    /// returning the lobby item stored by Populate.
    /// </summary>
    public LobbyItem LobbyCardLobbyItem
    {
        get
        {
            // When the game has been started from the lobby disable the favorites button from being clicked on the lobby card
            if (FavoritesButton != null)
            {
                FavoritesButton.gameObject.SetActive(false);
            }

            return LobbyItemObj;
        }
    }

    private LobbyItem LobbyItemObj;
    /// <summary>
    /// Set while PlayUnlockAnimation's sequence runs; it blocks the automatic flip-back in Flip and
    /// the TryShowLock call in FixedUpdate so they don't fight the animation.
    /// </summary>
    private bool m_unlocking = false;

    /// <summary>
    /// Leaves the selection effect on screen for one more second after release instead of removing
    /// it at once; skipped when the card is inactive, since a coroutine can't start on an inactive
    /// object.
    /// </summary>
    protected void OnUp()
    {
        if (SelectVFXInstance == null || gameObject == null || !gameObject.activeSelf) { return; }

        StartCoroutine(DelayedDestroy());
    }

    protected IEnumerator DelayedDestroy()
    {
        yield return new WaitForSeconds(1);
        // OnDown or OnDisable may already have destroyed the instance during the wait.
        if (SelectVFXInstance == null){yield break;}
        
        GameObject.Destroy(SelectVFXInstance);
    }

    /// <summary>
    /// Spawns a fresh selection effect at the card's local origin on each press, so rapid presses
    /// never stack effects.
    /// </summary>
    protected void OnDown()
    {
        if (SelectVFXPrefab == null) { return; }

        if (SelectVFXInstance != null)
        {
            Destroy(SelectVFXInstance);
        }

        SelectVFXInstance = Instantiate(SelectVFXPrefab) as GameObject;
        SelectVFXInstance.transform.parent = transform;
        SelectVFXInstance.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Resolution order: special promo items act and return first; then the click is logged; an
    /// unmet VIP requirement opens the VIP panel; any other locked card may flip; an unlocked card
    /// fires OnClick.
    /// </summary>
    protected virtual void OnClickInternal()
    {

        // special machine card clicked, do we want to purchase something
        if (LobbyItemObj is SpecialLobbyCardItem)
        {
            SpecialLobbyCardItem specialItem = LobbyItemObj as SpecialLobbyCardItem;
            SpecialLobbyCardClickAction action = specialItem.Action;

            switch (action)
            {
                case SpecialLobbyCardClickAction.OpenSalesDialog:
                    // Opens the purchase dialog and returns, so neither the click stat nor OnClick
                    // fires for this card.
                    m_uiLogic.ShowPurchaseDialog("lobbyCardPromo", string.Empty, null, "MainPage");
                    return;

                // show promo dialog
                case SpecialLobbyCardClickAction.OpenPromoDialog:
                    // show dialog
                    var gameEvent = GameEventManager.Instance.GetEvent(specialItem.PromoKey);
                    // When the image is already cached the dialog opens at once; otherwise the
                    // dialog waits for the download's OnComplete and is skipped if no texture
                    // arrives.
                    RemoteTexture remoteTexture = Util.LoadAndCacheImage(null, gameEvent.ImageURL);

                    if (remoteTexture.Texture != null)
                    {
                        ShowPromoDialog(gameEvent, remoteTexture);
                    }
                    else
                    {
                        remoteTexture.OnComplete += (RemoteAsset remoteAsset) =>
                        {
                            if (remoteAsset != null && ((RemoteTexture)remoteAsset).Texture != null)
                            {
                                ShowPromoDialog(gameEvent, (RemoteTexture)remoteAsset);
                            }
                        };
                    }
                    return;
                default:
                    break;
            }
        }

        // Log the click
        StatsManager.Instance.AppendGeneralHeartbeatStatsData("PlayerView", Bundle.Name);

        // if locked & clicked, show purchase dialog
        if (CanShowLock())
        {
            // first check for VIP requirements
            if (this.State == CardState.VIP || this.State == CardState.NewVIP)
            {
                // Only an unmet VIP-point requirement takes this branch; a VIP card whose points
                // suffice but whose level is short falls through to the level-lock flip below.
                if (CanShowVIPLock())
                {
                    LobbyOrthoLogic logic = UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>();
                    if (logic != null)
                    {
                        VIPLobbyLogic vipLogic = logic.GetComponent<VIPLobbyLogic>();
                        if (vipLogic != null)
                        {
                            vipLogic.VIPCardButtonClick();   
                        }
                    }
                    return;
                }
            }

            // Returns when flipping is turned off or the card is already flipped, so a second
            // click during the flip does nothing.
            if (!(FlipIfLocked && !IsFlipped))
            {
                return;
            }

            //show vipprogresspanel
            var config = PlatformConstants.GetConfig<UXConfig>();
            bool vipUpsell = (config != null) ? config.VIPUpsell : false;
            // With the VIP upsell setting on, a level-locked card opens the VIP panel as well as
            // flipping.
            if (vipUpsell)
            {
               LobbyOrthoLogic logic = UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>();
               if (logic != null)
               {
                    VIPLobbyLogic vipLogic = logic.GetComponent<VIPLobbyLogic>();
                    if (vipLogic != null)
                    {
                       vipLogic.VIPCardButtonClick();
                    }
               }
            }

            // then check for Level
            Flip();
        }
        else
        {
            FireClickEvent();
        }
    }

    /// <summary>
    /// Rotates the card 180 degrees about Y over 0.2s to show its back, then, unless an unlock has
    /// started, waits StayFlippedSeconds and rotates back over 0.2s, so a flip lasts about 4.4
    /// seconds in all. Both rotations are relative, so the card ends where it began.
    /// </summary>
    public void Flip()
    {
         if (IsFlipped)
             return;
 
         if (LockedSound != null)
         {
             SlotsAudioManager.Instance.Play(LockedSound, 1.0f);
         }
         // Set before the tween starts so a repeated call during the rotation returns early.
         IsFlipped = true;
         HOTween.To(gameObject.transform, 0.2f,
             new TweenParms()
                 .Prop("rotation", new Vector3(0, 180, 0), true)
                 .OnComplete((TweenEvent t) =>
                 {
                     // If PlayUnlockAnimation has begun, the return rotation is left to
                     // UnlockAnimation instead.
                     if (IsFlipped && !m_unlocking)
                     {
                         HOTween.To(gameObject.transform, 0.2f,
                             new TweenParms()
                                 .Delay(StayFlippedSeconds)
                                 .Prop("rotation", new Vector3(0, -180, 0), true)
                                 .OnComplete((TweenEvent t2) =>
                                 {
                                     IsFlipped = false;
                                 }));
                     }
                 }));
    }

    /// <summary>
    /// Lets other code open the machine exactly as a click would, skipping the lock and flip
    /// checks.
    /// </summary>
    public void OnClickExternal()
    {
        FireClickEvent();
    }

    private void FireClickEvent()
    {
        if (OnClick != null)
        {
            OnClick(Bundle);
        }
    }

    /// <summary>
    /// Returns a recycled card to a neutral state before Populate fills it again. MachineName still
    /// holds the value from the previous Populate call here, since it is reassigned further down.
    /// </summary>
    private void ResetCard()
    {
        this.gameObject.transform.rotation = Quaternion.identity;
        IsFlipped = false;
        DownloadProgressBar.gameObject.SetActive(false);
        loader = null;
        // A loader that has reached full progress for that machine is closed out through
        // EndDownloadProgress.
        if ( loaders.ContainsKey(MachineName) && loaders[MachineName] != null && loaders[MachineName].m_WWW.downloadProgress == 1)
        {
            EndDownloadProgress(MachineName); 
        }
        	
    }

    /// <summary>
    /// Fills the card for one lobby slot and may be called again to reuse the same card. ResetCard
    /// runs first so flip state and download UI from the earlier contents don't carry over; the
    /// image is chosen before the bundle null check, and everything after that check needs bundle
    /// data.
    /// </summary>
    public virtual void Populate(BundleDescription bundle,
        LobbyItem lobbyItem,
        bool forceUnlock = false,
        CardState cardState = CardState.Standard)
    {
        LobbyItemObj = lobbyItem;
        ResetCard();
        ForceUnlocked = forceUnlock;
        State = cardState;
        IsFeaturedMachine = State == LobbyCard.CardState.Featured || State == LobbyCard.CardState.FeaturedPointer;

        if (this.State == CardState.New || this.State == CardState.NewVIP)
        {
            if (this.NewTag != null)
            {
                this.NewTag.SetActive(true);
                // The pulsing runs until the tag object is destroyed or the card is disabled;
                // OnEnable restarts it.
                this.StartCoroutine(NewTagAnimation(this.NewTag));
            }
        }
        else if (this.NewTag != null)
        {
            this.NewTag.SetActive(false);
        }

        if(lobbyItem is SpecialLobbyCardItem)
        {
            if(lobbyItem is SpecialLobbyCardItem && (lobbyItem as SpecialLobbyCardItem).ImageUrl != null)
            {
                // use default promo as a place holder while it downloads
                if (Image.Collection.GetSpriteIdByName("DefaultPromo") != -1)
                {
                    Image.SetSprite("DefaultPromo");
                }

                if (GameEventManager.Instance.GameEventImages.ContainsKey((lobbyItem as SpecialLobbyCardItem).ImageUrl))
                {
                    Tk2dUtil.SwitchToTexture(Image, GameEventManager.Instance.GameEventImages[(lobbyItem as SpecialLobbyCardItem).ImageUrl]);
                }
                else
                {
                    // The card stays hidden until the download succeeds. The coroutine runs on
                    // UnityRunner because Unity can't start a coroutine on an inactive object like
                    // this one.
                    gameObject.SetActive(false);

                    UnityRunner.Instance.StartCoroutine(LoadLobbyCardImage(lobbyItem as SpecialLobbyCardItem));
                }

            }
        }
        else if (this.Image != null)
        {
            Image.gameObject.SetActive(true);
            IsProgressive = GameLogic.IsMachineProgressive(bundle.Name);

            // Remote artwork is looked up in this order: plain bundle name, then name plus
            // "Progressive" for progressive machines, then name plus "Promo" for promo cards.
            // FeaturedPointer cards skip all three and fall to the local sprite branch.
            if (Util.RemoteLobbyCardMap.ContainsKey(bundle.Name) && cardState != CardState.FeaturedPointer)
            {
                // A local default sprite is shown first; if the map entry is not a Texture2D it
                // stays in place.
                if (Image.Collection.GetSpriteIdByName("Default") != -1)
                {
                    Image.SetSprite("Default");
                }
                //change out sprite for remote asset
                var remoteTexture = Util.RemoteLobbyCardMap[bundle.Name] as Texture2D;
                if (remoteTexture != null)
                {
                    Tk2dUtil.SwitchToTexture(Image, remoteTexture);
                }
            }
            else if (Util.RemoteLobbyCardMap.ContainsKey(bundle.Name + "Progressive") && this.IsProgressive && cardState != CardState.FeaturedPointer)
            {
                if (Image.Collection.GetSpriteIdByName("DefaultProgressive") != -1)
                {
                    Image.SetSprite("DefaultProgressive");
                }
                //change out sprite for remote asset
                var remoteTexture = Util.RemoteLobbyCardMap[bundle.Name + "Progressive"] as Texture2D;
                if (remoteTexture != null)
                {
                    Tk2dUtil.SwitchToTexture(Image, remoteTexture);
                }
            }
            else if (Util.RemoteLobbyCardMap.ContainsKey(bundle.Name + "Promo") && this.IsPromo && cardState != CardState.FeaturedPointer)
            {
                //change out sprite for remote asset
                if (Image.Collection.GetSpriteIdByName("DefaultPromo") != -1)
                {
                    Image.SetSprite("DefaultPromo");
                }
                var remoteTexture = Util.RemoteLobbyCardMap[bundle.Name + "Promo"] as Texture2D;
                if (remoteTexture != null)
                {
                    Tk2dUtil.SwitchToTexture(Image, remoteTexture);
                }
            }
            else
            {
                // Suffixes stack only when each sprite exists: for a progressive promo machine
                // "Foo", "FooProgressive" is used if present, then "FooProgressivePromo" if that
                // also exists.
                string spriteName = bundle.Name;
                // use the progressive lobby card only if one is available
                if (this.IsProgressive && Image.Collection.GetSpriteIdByName(spriteName + "Progressive") != -1)
                {
                    spriteName += "Progressive";
                }
                if (this.IsPromo && Image.Collection.GetSpriteIdByName(spriteName + "Promo") != -1)
                {
                     spriteName += "Promo";
                }

                if (cardState == CardState.FeaturedPointer)
                {
                    Image.SetSprite("lobby_hot");
                }
                else if (Image.Collection.GetSpriteIdByName(spriteName) != -1)
                {
                    Image.SetSprite(spriteName);
                }
                else
                {
                    //add comingsoon to remote lookup
                    tk2dSpriteCollectionData comingsoon = UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>().ComingSoon;
                    if (comingsoon != null && comingsoon.GetSpriteIdByName("lobbycard_comingsoon") != -1)
                    {
                        Image.SetSprite(comingsoon, "lobbycard_comingsoon");
                    }
                    ConfigManager.Instance.RemoteLobbyCards.Add(this);
                }
            }

            //Jointly adjust vertical position of images whose size is this specific value (tried to use comparison with magnitude, didn't work)
            if (Mathf.Approximately(Image.CurrentSprite.GetUntrimmedBounds().size.y, 19.8125f))
            {
                // Sprites with an untrimmed height of about 19.8125 units are moved down 3.8125
                // units, using Mathf.Approximately because an exact float comparison could miss.
                Image.transform.localPosition += new Vector3(0f, -3.8125f, 0);
            }
        }

        if (bundle == null)
        {
        	return;
        }
        
        var vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        VIPTier[] tiers = vipConfig.Tiers;
        // Example: with three configured tiers, an item tier of 2 picks tiers[2], while a tier of
        // 3 or of 0 falls back to tiers[0].
        VIPTier = ((lobbyItem.VIPTier > 0) && (tiers.Length > lobbyItem.VIPTier)) ? tiers[lobbyItem.VIPTier] : tiers[0];
        Level = lobbyItem.Level;
        Bundle = bundle;
        Size = lobbyItem.Size;

        IsProgressive = GameLogic.IsMachineProgressive(bundle.Name);

        var uxConfig = PlatformConstants.GetConfig<UXConfig>();
        bool deluxeProgressives = (uxConfig != null) ? uxConfig.DeluxeProgressives : false;
        // Deluxe progressive layouts apply only to cards that are not DeluxeSmall; in every other
        // case all three progressive objects are turned off.
        if (deluxeProgressives && !IsDeluxeSmall(lobbyItem.Size))
        {
            if(EnableForProgressives != null)
            {
                EnableForProgressives.SetActive(IsProgressive);
            }
            if(DisableForProgressives != null)
            {
                DisableForProgressives.SetActive(!IsProgressive);
            }
            if (JackpotDisplayGUI == null && IsProgressive)
            {
                // A progressive machine in this layout must have its jackpot display linked; the
                // card refuses to populate without it.
                throw new Exception("New Economy is being used but JackpotDisplayGUI is not linked in the lobby card prefab for machine: " + MachineName);
            }
            if (JackpotDisplayGUI != null)
            {
                JackpotDisplayGUI.SetActive(IsProgressive);
            }
        }
        else
        {
            if(EnableForProgressives != null)
            {
                EnableForProgressives.SetActive(false);
            }
            if(DisableForProgressives != null)
            {
                DisableForProgressives.SetActive(false);
            }
            if (JackpotDisplayGUI != null)
            {
                JackpotDisplayGUI.SetActive(false);
            }
        }

        if (this.FeaturedTag != null)
        {
            // The featured banner needs both the featured card size and a Featured or
            // FeaturedPointer state.
            this.FeaturedTag.SetActive(lobbyItem.Size == Engine.CardSize.Featured && IsFeaturedMachine);
        }

        if (LevelText != null)
        {
            LevelText.text = Level.ToString();
        }

        if (AlternativeLevelUnlockText != null)
        {
            AlternativeLevelUnlockText.text = Level.ToString();
        }

        // Applies lock visuals now; FixedUpdate repeats this each step so they follow later level
        // or VIP-point changes.
        this.TryShowLock();

        //update download icon
        if (RemoteDownloadIcon != null)
        {
            if (cardState == LobbyCard.CardState.FeaturedPointer || IsPromo)
            {
                RemoteDownloadIcon.SetActive(false);
            }
            else
            {
                // The icon shows only for cards that are not locked, load from a remote bundle
                // (matched without regard to case) and don't yet have this bundle version in
                // Unity's cache.
                RemoteDownloadIcon.SetActive(!CanShowLock() && bundle.LoadType.ToLower() == "remote" && !IsMachineCached());
            }
        }

        if (TintableBorder != null)
        {
            List<LobbyCardColor> colors = UserManager.Instance.User.LastBundleConfig.LobbyCardColors;
            if (colors != null)
            {
                // The first color entry whose machine name matches is used; without one the border
                // keeps its current color.
                LobbyCardColor data = colors.FirstOrDefault(c => c.MachineName == bundle.Name);
                if (data != null)
                {
                    // update the border
                    TintableBorder.color = new Color(data.RedPercent,
                                                     data.GreenPercent, 
                                                     data.BluePercent, 
                                                     data.AlphaPercent);
                }
            }
        }

        // set VIP/regular UI buttons
        if (this.State == CardState.VIP || this.State == CardState.NewVIP)
        {
            // VIP cards swap the level-unlock panel for the VIP back panel and label both faces
            // with the tier name. PayToUnlock is hidden in both branches.
            if (VIPLockBack != null) // this is the Go rectangle
            {
                VIPLockBack.SetActive(true);
            }

            if (LevelUnlock != null)
            {
                LevelUnlock.SetActive(false);
            }

            if (PayToUnlock != null)
            {
                PayToUnlock.SetActive(false);
            }

            string vipTierName = this.VIPTier.Name;
            if(VIPSpriteBack != null) // this is the only image, the orange 'gem?' thing in the middle
            {
                VIPSpriteBack.GetComponent<tk2dSprite>().SetSprite(vipTierName);
            }

            if (VIPTierBack != null)
            {
                // The uppercased tier name is shown as text, while the unchanged name picks the
                // sprite, so the sprite collection must hold a sprite named exactly like each
                // tier.
                VIPTierBack.text = vipTierName.ToUpper(); // capitalize just in case!
            }
            
            if(VIPSpriteFront != null)
            {
                VIPSpriteFront.GetComponent<tk2dSprite>().SetSprite(vipTierName);
            }

            if (VIPTierFront != null)
            {
                VIPTierFront.text = vipTierName.ToUpper();
            }
        }
        else
        {
            if (VIPLockBack != null)
            {
                VIPLockBack.SetActive(false);
            }

            if (LevelUnlock != null)
            {
                LevelUnlock.SetActive(true);
            }

            if (PayToUnlock != null)
            {
                PayToUnlock.SetActive(false);
            }
        }

        MachineName = Bundle.Name;

        IsHighRoller = GameLogic.IsHighRoller(bundle.Name);
        if (this.ProgressiveTag != null)
        {
            this.ProgressiveTag.SetActive(IsProgressive);
        }
        if (this.HighRollerTag != null)
        {
            this.HighRollerTag.SetActive(IsHighRoller);
        }

        if (DescriptionText != null)
        {
            // Show the description if we have one, and we're either not a progressive machine, 
            // or we are a progressive machine but this configuration allows for progressives to have descriptions
            if (string.IsNullOrEmpty(bundle.Description) || IsProgressive && !IsDeluxeSmall(lobbyItem.Size) && EnableForProgressives != null)
            {
                DescriptionText.gameObject.SetActive(false);
            }
            else
            {
                DescriptionText.gameObject.SetActive(true);
                DescriptionText.text = bundle.Description;
            }
        }

        if (GrandJackpotText != null && MajorJackpotText != null && MiniJackpotText != null)
        {
            // Cleared only when all three texts are linked; FixedUpdate fills them again for
            // progressive machines.
            GrandJackpotText.text = string.Empty;
            MajorJackpotText.text = string.Empty;
            MiniJackpotText.text = string.Empty;
        }

        if (this.DynamicMinBet != null)
        {
            var userLevel = UserManager.Instance.User.Level.LevelNum;
            var betlist = Util.GetBets(userLevel, bundle.Name);

            if (betlist != null)
            {
                DynamicMinBet.gameObject.SetActive(true);
                // Shows the first entry of the bet list for the player's level with thousands
                // separators, so 25000 appears as "25,000".
                DynamicMinBet.text = string.Format("{0:n0}", betlist.First().BetAmount);
            }
            else
            {
                DynamicMinBet.gameObject.SetActive(false);
            }
        }

        if (this.DeluxeNewVFX != null
            && this.DeluxeDefaultVFX != null)
        {
            DeluxeNewVFX.SetActive(lobbyItem.IsNew);
            DeluxeDefaultVFX.SetActive(!lobbyItem.IsNew);
        }

        if (MasterySetLevels != null)
        {
            foreach (MachineMasterySet masterySetLevel in MasterySetLevels)
            {
                // Every mastery set is hidden first so a recycled card never shows a set from its
                // earlier machine.
                masterySetLevel.gameObject.SetActive(false);
            }
        }

        if (UserManager.Instance.GetExperiment("MachineMastery") > 0 && MasterySetLevels != null && MasterySetLevels.Count > 0)
        {
            if (DynamicMinBet != null)
            {
                // Under the mastery experiment the min-bet text shows the bundle description
                // instead of a bet, and the usual description text is hidden.
                DynamicMinBet.text = bundle.Description;
                DynamicMinBet.gameObject.SetActive(true);
            }
            if (DescriptionText != null)
            {
                DescriptionText.gameObject.SetActive(false);
            }

            // Display the mastery level
            var masteryLevel = UserManager.Instance.GetMasteryLevelForMachine(bundle.Name);

            var setsToHide = MasterySetLevels.Where(s => s.MasterySetName != masteryLevel.Name).ToList();

            foreach (var set in setsToHide)
            {
                set.gameObject.SetActive(false);
            }

            var setToDisplay = MasterySetLevels.FirstOrDefault(s => s.MasterySetName == masteryLevel.Name);

            if (setToDisplay != null)
            {
                setToDisplay.gameObject.SetActive(true);

                // The first Level pips show as achieved: with five pips and a mastery level of 2,
                // pips 0 and 1 are achieved and pips 2 to 4 are not.
                for (int i = 0; i < setToDisplay.Levels.Count; i++)
                {
                    if (masteryLevel.Level > i)
                    {
                        setToDisplay.Levels[i].StateAchieved.SetActive(true);
                        setToDisplay.Levels[i].StateUnachieved.SetActive(false);
                    }
                    else
                    {
                        setToDisplay.Levels[i].StateAchieved.SetActive(false);
                        setToDisplay.Levels[i].StateUnachieved.SetActive(true);
                    }
                }
            }
            else
            {
                // With no set named for the player's mastery level, the first set is shown with
                // every pip unachieved.
                setToDisplay = MasterySetLevels[0];
                setToDisplay.gameObject.SetActive(true);

                for (int i = 0; i < setToDisplay.Levels.Count; i++)
                {
                    setToDisplay.Levels[i].StateAchieved.SetActive(false);
                    setToDisplay.Levels[i].StateUnachieved.SetActive(true);
                }
            }
        }

        UpdateFavoritesButton();

        // update download progress state
        if (DownloadableLobbyCard.loaders.ContainsKey(MachineName) && DownloadableLobbyCard.loaders[MachineName] != null)
        {
            ShowDownloadProgress(DownloadableLobbyCard.loaders[MachineName]);
        }
    }

    /// <summary>
    /// Downloads a special item's image; on success the card switches to it, reappears and stores
    /// the texture under its URL so later Populate calls use the cache. On an error the card stays
    /// inactive.
    /// </summary>
    private IEnumerator LoadLobbyCardImage(SpecialLobbyCardItem item)
    {
        var www = new WWW(item.ImageUrl);

        yield return www;
        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            Tk2dUtil.SwitchToTexture(Image, www.texture);
            gameObject.SetActive(true);

            GameEventManager.Instance.GameEventImages[item.ImageUrl] = www.texture;
        }
    }

    /// <summary>
    /// Reapplies the remote texture keyed by the plain bundle name; the Progressive and Promo
    /// variant keys used by Populate are not checked here.
    /// </summary>
    public void UpdateSprite()
    {
        if (State == CardState.FeaturedPointer)
            return;
        
        if (Util.RemoteLobbyCardMap.ContainsKey(Bundle.Name))
        {
            var remoteTexture = Util.RemoteLobbyCardMap[Bundle.Name] as Texture2D;
            if (remoteTexture != null)
            {
                Tk2dUtil.SwitchToTexture(Image, remoteTexture);
            }
        }
    }

    /// <summary>
    /// Each cycle grows the tag to 1.6x over 0.25s, starts shrinking it back to 1x after 0.2s, then
    /// rests 4 seconds. The null checks end the loop once the tag object is destroyed.
    /// </summary>
    private IEnumerator NewTagAnimation(GameObject newTag)
    {
        while (true)
        {
            if (newTag == null)
            {
                yield break;
            }
            HOTween.To(newTag.transform, 0.25f,
                new TweenParms()
                    .Prop("localScale", new Vector3(1.6f, 1.6f, 1.6f))
                    .Ease(EaseType.EaseInQuad));
            yield return new WaitForSeconds(0.2f);
            if (newTag == null)
            {
                yield break;
            }
            HOTween.To(newTag.transform, 0.25f,
                new TweenParms()
                    .Prop("localScale", new Vector3(1f, 1f, 1f))
                    .Ease(EaseType.EaseOutQuad));
            yield return new WaitForSeconds(4f);
        }
    }

    /// <summary>
    /// A VIP card whose VIP points fall short shows the large VIP lock (only while CanShowLock
    /// holds) and hides the corner lock; every other card shows the corner lock exactly when
    /// CanShowLock is true and hides the VIP lock.
    /// </summary>
    private void TryShowLock()
    {
        if (this.State == CardState.VIP || this.State == CardState.NewVIP)
        {
            if (CanShowVIPLock())
            {
                if (VIPLockFront != null) // the big Go! rectangle
                {
                    VIPLockFront.SetActive(CanShowLock());
                }

                if (LockIcon != null) // the gold lock in the corner
                {
                    LockIcon.SetActive(false);
                }
                return;
            }
        }

        if (LockIcon != null)
        {
            LockIcon.SetActive(CanShowLock());
        }

        if (VIPLockFront != null)
        {
            VIPLockFront.SetActive(false);
        }
    }

    /// <summary>
    /// The coroutine is started only while the card is active in the hierarchy, since Unity can't
    /// run one on an inactive object; otherwise the call does nothing.
    /// </summary>
    public void Shine()
    {
        if (ShineVFX == null)
            return;

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(BeginShine());
        }
    }

    protected IEnumerator BeginShine()
    {
        // Shine stays on for 3 seconds; if the card is disabled sooner, OnDisable turns it off
        // because the coroutine stops with it.
        ShineVFX.SetActive(true);
        yield return new WaitForSeconds(3f);
        ShineVFX.SetActive(false);
    }

    /// <summary>
    /// Disabling a card stops its coroutines, so this undoes what they would have finished: it
    /// hides the shine, resets the New tag scale possibly left mid-pulse, and removes the selection
    /// effect that DelayedDestroy would have cleared.
    /// </summary>
    private void OnDisable()
    {
        if (ShineVFX != null)
        {
            ShineVFX.SetActive(false);
        }

        if (NewTag != null)
        {
            NewTag.transform.localScale = Vector3.one;
        }

        if (SelectVFXInstance != null)
        {
            Destroy(SelectVFXInstance);
        }
    }

    private void OnEnable()
    {
        if (NewTag != null && NewTag.activeInHierarchy)
        {
            this.StartCoroutine(NewTagAnimation(NewTag));
        }
    }

    /// <summary>
    /// Runs every physics step, reading the user's jackpot values for this machine; a value of
    /// zero, or for the grand jackpot 0.01 or less, shows as empty text.
    /// </summary>
    void FixedUpdate()
    {
        //update jackpot amounts if this is a progressive machine
        if (IsProgressive && Bundle != null)
        {
            User user = UserManager.Instance.User;
            if (MiniJackpotText != null)
            {
                float mini = (float)user.GetJackpot(Bundle.Name, "MiniJackpot", 0);
                MiniJackpotText.text = !Mathf.Approximately(mini, 0) ? string.Format("{0:n0}", mini) : string.Empty;
            }
            if (MajorJackpotText != null)
            {
                float major = (float)user.GetJackpot(Bundle.Name, "MajorJackpot", 0);
                MajorJackpotText.text = !Mathf.Approximately(major, 0) ? string.Format("{0:n0}", major) : string.Empty;
            }
            if (GrandJackpotText != null)
            {
                double grand = user.GetJackpot(Bundle.Name, "GrandJackpot", 0);
                var uxConfig = PlatformConstants.GetConfig<UXConfig>();
                bool deluxeProgressives = (uxConfig != null) ? uxConfig.DeluxeProgressives : false;
                if (!deluxeProgressives)
                {
                    // Bigger grand jackpots get a smaller text scale so the number fits:
                    // 12,345,678 exceeds 9,999,999 and gets 1.45, while 500,000 gets 1.8. This
                    // layout shows two decimals, as in "12,345,678.00"; the deluxe layout shows
                    // whole numbers.
                    if( grand > 99999999d)
                    {
                        GrandJackpotText.scale = new Vector3(1.32f, 1.32f, 1.32f);
                    }
                    else if( grand > 9999999d)
                    {
                        GrandJackpotText.scale = new Vector3(1.45f, 1.45f, 1.45f);
                    }
                    else if ( grand > 999999d)
                    {
                        GrandJackpotText.scale = new Vector3(1.6f, 1.6f, 1.6f);
                    }
                    else
	                {
                        GrandJackpotText.scale = new Vector3(1.8f, 1.8f, 1.8f); 
	                }
                    GrandJackpotText.text = (grand > 0.01) ? string.Format("{0:n2}", grand) : string.Empty;
                }
                else
                {
                    GrandJackpotText.text = (grand > 0.01) ? string.Format("{0:n0}", grand) : string.Empty;
                }
            }
        }
        // Keeps lock visuals in step with the player's level and VIP points, except while the
        // unlock animation is driving them.
        if (!m_unlocking)
        {
            TryShowLock();
        }
    }

    /// <summary>
    /// Starts the unlock sequence. Setting m_unlocking first keeps Flip's completion handler from
    /// queueing a flip-back, and completing the running rotation tweens lets a flipped card reach
    /// its end rotation before UnlockAnimation turns it back.
    /// </summary>
    public void PlayUnlockAnimation(bool scroll = true)
    {
        m_unlocking = true;
        if (IsFlipped)
        {
            var tweens = HOTween.GetTweenersByTarget(gameObject.transform, true);
            foreach (var t in tweens)
            {
                t.Complete();
            }
        }

        StartCoroutine(UnlockAnimation(scroll, gameObject));
    }

    /// <summary>
    /// Sequence: optional scroll and unflip (0.5s, or 0.2s for an unflip alone), spawn the VFX,
    /// wait 0.1s, shake while the lock shrinks to zero over 1s, wait 1.05s, then pulse the card to
    /// 0.5x, 1.25x and back over three 0.2s tweens. The null checks after each wait catch a
    /// destroyed card, and every exit clears m_unlocking.
    /// </summary>
    private IEnumerator UnlockAnimation(bool scroll, GameObject gameObjectRef)
    {
        if (gameObjectRef == null)
        {
            m_unlocking = false;
            yield break;
        }

        var wait = 0.0f;
        if (scroll && CenterOn != null)
        {
            // The card is turned back by its own tween here; the 0.5s wait gives the scroll and
            // that rotation time to finish.
            CenterOn(transform);
            if (IsFlipped)
            {
                IsFlipped = false;
                HOTween.To(gameObjectRef.transform, 0.2f,
                new TweenParms()
                    .Prop("rotation", new Vector3(0, -180, 0), true));
            }
            wait = 0.5f;
        }
        else if (IsFlipped)
        {
            var tweens = HOTween.GetTweenersByTarget(gameObjectRef.transform, true);
            foreach (var t in tweens)
            {
                t.Complete();
            }
            IsFlipped = false;
            HOTween.To(gameObjectRef.transform, 0.2f,
                new TweenParms()
                    .Prop("rotation", new Vector3(0, -180, 0), true));
            wait = 0.2f;
        }
        yield return new WaitForSeconds(wait);

        if (gameObjectRef == null)
        {
            m_unlocking = false;
            yield break;
        }

        if (VFX != null)
        {
            // The prefab's world position is reused as the spawned effect's local offset under
            // this card.
            var tmpVec = new Vector3(VFX.transform.position.x, VFX.transform.position.y, VFX.transform.position.z);
            effect = GameObject.Instantiate(VFX) as GameObject;

            effect.transform.parent = transform;
            effect.transform.localPosition = tmpVec;
        }

        yield return new WaitForSeconds(0.1f);

        if (gameObjectRef == null)
        {
            m_unlocking = false;
            yield break;
        }
        // this is just a little shake it to make it go so it drops

        Sequence shake = Util.MakeShake(this.transform, 1f, 0.25f, 0.05f);
        shake.Play();

        if (this.State == CardState.VIP || this.State == CardState.NewVIP)
        {
            if (VIPLockFront != null && VIPLockFront.gameObject != null)
            {
                // The lock is shown at full size first so the shrink to zero is visible, even if
                // TryShowLock had hidden it.
                VIPLockFront.SetActive(true);
                HOTween.To(VIPLockFront.transform, 1f,
                    new TweenParms()
                        .Prop("localScale", new Vector3(0, 0, 0)));
            }
        }
        else
        {
            if (LockIcon != null && LockIcon.gameObject != null)
            {
                LockIcon.SetActive(true);
                HOTween.To(LockIcon.transform, 1f,
                    new TweenParms()
                        .Prop("localScale", new Vector3(0, 0, 0)));
            }
        }

        yield return new WaitForSeconds(1.05f);

        if (gameObjectRef == null)
        {
            m_unlocking = false;
            yield break;
        }

        // The scale is captured before the pulse so the last tween restores it exactly; the flag
        // clears after 0.4s while that last 0.2s tween is still running.
        var scale = this.transform.localScale;
        HOTween.To(gameObjectRef.transform, 0.2f,
            new TweenParms()
                .Prop("localScale", scale * 0.5f)
                .OnComplete((TweenEvent t1) =>
                {
                    HOTween.To(gameObjectRef.transform, 0.2f,
                        new TweenParms()
                            .Prop("localScale", scale * 1.25f)
                            .OnComplete((TweenEvent t2) =>
                            {
                                HOTween.To(gameObjectRef.transform, 0.2f,
                                    new TweenParms()
                                        .Prop("localScale", scale));
                            }));
                }));
        yield return new WaitForSeconds(0.4f);

        m_unlocking = false;
    }

    /// <summary>
    /// Checks run in order: no bundle, a "ComingSoon" bundle, a forced unlock and a Featured or
    /// FeaturedPointer state all mean no lock. Otherwise the card is locked unless the requirements
    /// are met or the machine was bought.
    /// </summary>
    public virtual bool CanShowLock()
    {
        if (Bundle == null)
        {
            return false;
        }

        if (Bundle.Name == "ComingSoon")
        {
            return false;
        }

        if (this.ForceUnlocked)
        {
            return false;
        }

        if (this.State == CardState.Featured || this.State == CardState.FeaturedPointer)
        {
            return false;
        }

        return !IsPermanentlyUnlocked();
    }

    /// <summary>
    /// True when level (and VIP, for VIP states) requirements are met, or when the machine was
    /// purchased regardless of them.
    /// </summary>
    public bool IsPermanentlyUnlocked()
    {
        return IsUnlocked() || Util.WasMachinePurchased(Bundle.Name);
    }

    public bool CanShowVIPLock()
    {
        return !IsVIPRequirementSatisfied();
    }

    /// <summary>
    /// True only when requirements are met and the machine was not purchased, which tells an earned
    /// unlock apart from a bought one.
    /// </summary>
    public bool WasNaturallyUnlocked()
    {
        return IsUnlocked() && !Util.WasMachinePurchased(Bundle.Name);
    }

    /// <summary>
    /// VIP and NewVIP cards need both the level and the VIP-point requirement; all other states
    /// need the level alone.
    /// </summary>
    private bool IsUnlocked()
    {
        if (this.State == CardState.VIP || this.State == CardState.NewVIP)
        {
            return IsLevelRequirementSatisfied() && IsVIPRequirementSatisfied();
        }
        return IsLevelRequirementSatisfied();
    }

    private bool IsLevelRequirementSatisfied()
    {
        // Inclusive: a player exactly at Level counts as meeting it.
        return UserManager.Instance.User.Level.LevelNum >= Level;
    }

    private bool IsVIPRequirementSatisfied()
    {
        // Inclusive as well: points equal to the tier's requirement satisfy it.
        return this.VIPTier.PointRequirement <= UserManager.Instance.User.GetVIPPoints();
    }

    /// <summary>
    /// Checks Unity's cache for this bundle's URL at its exact version, so a cached older version
    /// does not count.
    /// </summary>
    protected bool IsMachineCached()
    {
        string bundleURL = AssetBundleManager.GetBundleUrl(Bundle);
        return Caching.IsVersionCached(bundleURL, Bundle.Version);
    }

    /// <summary>
    /// Applies the same rule Populate uses for the download icon, but does nothing when no bundle
    /// is set yet or the card is a promo.
    /// </summary>
    public void UpdateDownloadIcon()
    {
        //update download icon
        if (RemoteDownloadIcon != null && Bundle != null && !IsPromo)
        {
            RemoteDownloadIcon.SetActive(!CanShowLock() && Bundle.LoadType.ToLower() == "remote" && !IsMachineCached());
        }
    }

    /// <summary>
    /// Toggles membership in the favorites list, tagging the change with the source "lobby", then
    /// refreshes the button to match.
    /// </summary>
    public void FavoritesButton_OnClick()
    {
        // If the machine is already a favorite
        if (UserManager.Instance.GetFavoriteMachines().Contains(this.MachineName))
        {
            UserManager.Instance.RemoveFromFavoriteMachines(this.MachineName, "lobby");
        }
        else
        {
            UserManager.Instance.AddToFavoriteMachines(this.MachineName, "lobby");
        }

        UpdateFavoritesButton();
    }

    /// <summary>
    /// Update the favorites button to be shown or not shown based on favorites status
    /// </summary>
    public void UpdateFavoritesButton()
    {
        if (FavoritesButton != null)
        {
            // Only the plus sprite is toggled: it shows for machines not yet in favorites and
            // hides once the machine is added.
            if (UserManager.Instance.GetFavoriteMachines().Contains(this.MachineName))
            {
                FavoritesPlusSprite.gameObject.SetActive(false);
            }
            else
            {
                FavoritesPlusSprite.gameObject.SetActive(true);
            }
        }
    }

    public void RefreshData()
    {
        UpdateFavoritesButton();
    }

    public static bool IsDeluxeSmall(CardSize size)
    {
        return size == Engine.CardSize.DeluxeSmall;
    }
    #endregion
    #region HelperFunctions

    /// <summary>
    /// Picks the dialog prefab variant by whether a UXConfig exists, queues it through the dialog
    /// manager from the DialogPrefabs folder, and gives it the event and the downloaded texture.
    /// </summary>
    public void ShowPromoDialog(GameEvent ev, RemoteTexture asset)
    {
        string dialogToUse = "GameEventDialog";
        
        if (PlatformConstants.GetConfig<UXConfig>() != null)
        {
           dialogToUse = "GameEventDialog_1";
        }
        var gameEventDialog = m_uiLogic.DialogManager.CreateAndQueueDialog<GameEventDialog>(dialogToUse, false, "DialogPrefabs/");

        gameEventDialog.Init(ev, asset.Texture);
    }
    #endregion
}
