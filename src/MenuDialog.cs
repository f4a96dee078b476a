/*
 * Drives the settings menu opened from the lobby or a slot machine. Start wires the buttons, and
 * Init stores the source and lays out the rows. UpdateButtonStates mirrors the user's settings by
 * choosing which on or off variant of each toggle is visible. Toggle buttons flip a flag on the
 * user and refresh the states; the sound and tournament toggles also raise an event. Navigation
 * buttons close the dialog and then raise OnClick with a MenuEventArgs naming the action. Which
 * rows show depends on the source, experiments, the Marquee feature and whether a machine is
 * loaded.
 */
using UnityEngine;
using System;

/// <summary>
/// Carries the chosen action to OnClick subscribers.
/// </summary>
public class MenuEventArgs : System.EventArgs
{
    public ClickAction ClickAction { get; set; }
}

public class MenuDialog : DialogView
{
    public tk2dUIItem MapButton;
    public tk2dUIItem PurchaseButton;
    public GameObject SaleSticker;
    public tk2dTextMesh SalePercentageDiscount;
    public tk2dUIItem HelpButton;
    public tk2dUIItem CloseButton;
    public tk2dUIItem SupportButton;
    public tk2dUIItem MuteSound;
    public tk2dUIItem MuteMusic;
    public tk2dUIItem MuteAll;
    public tk2dUIItem MuteSoundGray;
    public tk2dUIItem MuteMusicGray;
    public tk2dUIItem MuteAllGray;
    public tk2dUIItem QuickTournamentOn;
    public tk2dUIItem QuickTournamentOff;
    public tk2dUIItem QuickTournamentRow;
    public tk2dUIItem QuickSpinOnButton;
    public tk2dUIItem QuickSpinOffButton;
    public tk2dUIItem QuickSpinRow;
    public tk2dUIItem AutoDownloadOnButton;
    public tk2dUIItem AutoDownloadOffButton;
    public tk2dUIItem AutoDownloadRow;
    public tk2dUIItem AddToFavoritesRow;
    public tk2dUIItem RemoveFromFavoritesRow;
    public tk2dUIItem FavoritesRow;
    public tk2dUIItem TOSButton;
    public tk2dUIItem MarqueeButton;

    public System.Collections.Generic.List<tk2dUIItem> MenuRows;

    /// <summary>
    /// In local units, row 0 sits at y 147 and each later row 55 lower, with the close button at
    /// 114. Opening from the lobby shifts all of these down by 100.
    /// </summary>
    private float MenuButtonStartingY = 147f;
    private float MenuCloseButtonStartingY = 114f;
    private float MenuButtonHeight = 55f;

    private string Source;
    public const string MENU_SRC_LOBBY = "lobby";
    public const string MENU_SRC_SLOTMACHINE = "slotmachine";

    /// <summary>
    /// UpdateButtonStates runs here and again in Init, and the later call sets the final states.
    /// </summary>
    void Start()
    {
        MapButton.OnClick += MapButton_OnClick;
        PurchaseButton.OnClick += PurchaseButton_OnClick;
        HelpButton.OnClick += HelpButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
        SupportButton.OnClick += SupportButton_OnClick;

        MuteSound.OnClick += MuteSound_OnClick;
        MuteMusic.OnClick += MuteMusic_OnClick;
        MuteAll.OnClick += MuteAll_OnClick;

        MuteSoundGray.OnClick += MuteSound_OnClick;
        MuteMusicGray.OnClick += MuteMusic_OnClick;
        MuteAllGray.OnClick += MuteAll_OnClick;

        QuickSpinOnButton.OnClick += QuickSpin_OnClick;
        QuickSpinOffButton.OnClick += QuickSpin_OnClick;
        QuickTournamentOn.OnClick += QuickTournamentButton_OnClick;
        QuickTournamentOff.OnClick += QuickTournamentButton_OnClick;
        AutoDownloadOnButton.OnClick += AutoDownload_OnClick;
        AutoDownloadOffButton.OnClick += AutoDownload_OnClick;

        // The favorites buttons are wired only when the favorites row exists.
        if (FavoritesRow != null)
        {
            AddToFavoritesRow.OnClick += Favorites_OnClick;
            RemoveFromFavoritesRow.OnClick += Favorites_OnClick;
        }

        TOSButton.OnClick += TOS_OnClick;
        if (MarqueeButton != null)
            MarqueeButton.OnClick += Marquee_OnClick;

        UpdateButtonStates();
    }
	
    public void Init(string source)
    {
        Source = source;
        UpdateButtonStates();
        UpdateMenuRows();
    }

    public void UpdateButtonStates()
    {
        // The music and sound buttons are hidden in both variants. Only the mute-all pair shows,
        // and the MuteAll flag picks which one.
        MuteMusic.gameObject.SetActive(false);
        MuteMusicGray.gameObject.SetActive(false);
        MuteSound.gameObject.SetActive(false);
        MuteSoundGray.gameObject.SetActive(false);
        if (UserManager.Instance.User.MuteAll)
        {
            MuteAll.gameObject.SetActive(false);
            MuteAllGray.gameObject.SetActive(true);
        }
        else
        {
            MuteAll.gameObject.SetActive(true);
            MuteAllGray.gameObject.SetActive(false);
        }

        //hide or show these because they aren't battle-tested yet
        if (QuickTournamentOff != null && QuickTournamentOn != null)
        {
            QuickTournamentOn.gameObject.SetActive(false);
            QuickTournamentOff.gameObject.SetActive(false);
        }

        if (UserManager.Instance.User.QuickAutoSpin)
        {
            QuickSpinOnButton.gameObject.SetActive(true);
            QuickSpinOffButton.gameObject.SetActive(false);
        }
        else
        {
            QuickSpinOnButton.gameObject.SetActive(false);
            QuickSpinOffButton.gameObject.SetActive(true);
        }

        if (AutoDownloadOffButton != null)
            AutoDownloadOffButton.gameObject.SetActive(false);

        // The favorites toggle is set only when a machine is loaded and the row exists; otherwise
        // the buttons keep their last state.
        string machineName = GetMachineName();
        if (FavoritesRow != null && machineName != null)
        {
            System.Collections.Generic.List<string> favorites = UserManager.Instance.GetFavoriteMachines();

            if (favorites.Contains(machineName))
            {
                AddToFavoritesRow.gameObject.SetActive(false);
                RemoveFromFavoritesRow.gameObject.SetActive(true);
            }
            else
            {
                AddToFavoritesRow.gameObject.SetActive(true);
                RemoveFromFavoritesRow.gameObject.SetActive(false);
            }
        }

        SaleSticker.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
        // The discount is a fraction, so 0.25 shows as "25%". With no sale the text reads "0%",
        // but the sticker is hidden.
        SalePercentageDiscount.text = string.Format("{0}%", SaleManager.Instance.ActiveSale != null ? SaleManager.Instance.ActiveSale.PercentageDiscount * 100f : 0f);
    }

    public void UpdateMenuRows()
    {
        // rowIndex counts only visible rows, so hidden rows leave no gaps. In the lobby, for
        // example, the third visible row gets y = 147 - 2*55 - 100 = -63.
        float rowIndex = 0;
        float MenuVerticalOffset = 0;

        if (Source == MENU_SRC_LOBBY)
        {
            MenuVerticalOffset = 100f;
        }
        
        // The close button moves only by the lobby offset, so it sits at 114 or at 14.
        CloseButton.transform.localPosition = new Vector3(CloseButton.transform.localPosition.x, MenuCloseButtonStartingY - MenuVerticalOffset, CloseButton.transform.localPosition.z);

        // Rows are placed in MenuRows order. Each check below hides a row and skips it without
        // advancing rowIndex.
        foreach (tk2dUIItem menuRow in MenuRows)
        {
            // Hide all slot related workflow when viewing the dialog from the lobby
            if ((menuRow == MapButton 
                || menuRow == HelpButton
                || menuRow == QuickSpinRow))
            {
                if (Source == MENU_SRC_LOBBY)
                {
                    menuRow.gameObject.SetActive(false);
                    continue;
                }
            }

            // Hide quick spin when this experiment is not active
            if (UserManager.Instance.GetExperiment("QuickAutospin") != 1
                && menuRow == QuickSpinRow)
            {
                menuRow.gameObject.SetActive(false);
                continue;
            }

            // Hide quick entry when this experiment is not active
            if (UserManager.Instance.GetExperiment("TournamentsV2") != 1
                && menuRow == QuickTournamentRow)
            {
                menuRow.gameObject.SetActive(false);
                continue;
            }

            // The Marquee row shows only while the feature is enabled.
            if (!MarqueeRewardsManager.Instance.IsFeatureEnabled()
                && menuRow == MarqueeButton)
            {
                menuRow.gameObject.SetActive(false);
                continue;
            }

            // The auto-download row is always hidden when present.
            if (menuRow == AutoDownloadRow && menuRow != null)
            {
                menuRow.gameObject.SetActive(false);
                continue;
            }

            string machineName = GetMachineName();
            if (menuRow == FavoritesRow && menuRow != null)
            {
                // Favorites needs a loaded machine and either VideoSlotsIntro above 0 or
                // BigHitLobbyMaster equal to 2. For example, VideoSlotsIntro 0 with
                // BigHitLobbyMaster 2 still shows the row.
                if (machineName == null || (UserManager.Instance.GetExperiment("VideoSlotsIntro") <= 0 && UserManager.Instance.GetExperiment("BigHitLobbyMaster") != 2))
                {
                    menuRow.gameObject.SetActive(false);
                    continue;
                }
            }

            // Rows that pass every check are turned back on, which undoes hiding left by an
            // earlier call with a different source.
            menuRow.gameObject.SetActive(true);

            Vector3 rowPosition = menuRow.transform.localPosition;
            rowPosition.y = MenuButtonStartingY - (rowIndex * MenuButtonHeight) - MenuVerticalOffset;
            menuRow.transform.localPosition = rowPosition;
            rowIndex++;
        }
    }

    private void MuteMusic_OnClick()
    {   
        UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
        AudioSource[] otherSounds = FindObjectsOfType<AudioSource>();

        if (OnSoundSettingsChanged != null)
            OnSoundSettingsChanged();

        UpdateButtonStates();
    }

    /// <summary>
    /// Each mute toggle flips a flag on the user and raises OnSoundSettingsChanged; nothing here
    /// changes audio directly.
    /// </summary>
    private void MuteSound_OnClick()
    {   
        UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
        UpdateButtonStates();

        if (OnSoundSettingsChanged != null)
            OnSoundSettingsChanged();
    }

    private void MuteAll_OnClick()
    {
        UserManager.Instance.User.MuteAll = !UserManager.Instance.User.MuteAll;
        UpdateButtonStates();

        if (OnSoundSettingsChanged != null)
            OnSoundSettingsChanged();
    }

    private void SupportButton_OnClick()
    {   
        RaiseClick(ClickAction.Support);
    }

    private void MapButton_OnClick()
    {   
        RaiseClick(ClickAction.Map);
    }
    
    private void PurchaseButton_OnClick()
    {
        RaiseClick(ClickAction.Purchase);
    }

    private void HelpButton_OnClick()
    {   
        RaiseClick(ClickAction.Help);
    }

    /// <summary>
    /// The stored flag is TournamentsDisabled, so true means tournaments are off.
    /// </summary>
    private void QuickTournamentButton_OnClick()
    {
        UserManager.Instance.User.TournamentsDisabled = !UserManager.Instance.User.TournamentsDisabled;

        if (OnTournamentSettingsChanged != null)
            OnTournamentSettingsChanged();

        UpdateButtonStates();
    }

    /// <summary>
    /// Quick spin and auto download flip their flags and refresh the buttons without raising any
    /// event.
    /// </summary>
    private void QuickSpin_OnClick()
    {
        UserManager.Instance.User.QuickAutoSpin = !UserManager.Instance.User.QuickAutoSpin;
        UpdateButtonStates();
    }

    private void AutoDownload_OnClick()
    {
        UserManager.Instance.User.AutoDownloadDisabled = !UserManager.Instance.User.AutoDownloadDisabled;
        UpdateButtonStates();
    }

    private void TOS_OnClick()
    {
        RaiseClick(ClickAction.TermOfService);
    }

    private void Marquee_OnClick()
    {
        RaiseClick(ClickAction.Marquee);
    }

    private void Favorites_OnClick()
    {
        // The machine is removed when it is already a favorite and added when it is not. With no
        // machine loaded, only the buttons refresh.
        string machineName = GetMachineName();
        if (machineName != null)
        {
            System.Collections.Generic.List<string> favorites = UserManager.Instance.GetFavoriteMachines();

            if (favorites.Contains(machineName))
            {
                UserManager.Instance.RemoveFromFavoriteMachines(machineName, "machine_menu");
            }
            else
            {
                UserManager.Instance.AddToFavoriteMachines(machineName, "machine_menu");
            }
        }

        UpdateButtonStates();
    }

    private void CloseButton_OnClick()
    {
        RaiseClick(ClickAction.Close);
    }

    /// <summary>
    /// The dialog is closed before OnClick subscribers hear which action was chosen.
    /// </summary>
    private void RaiseClick(ClickAction action)
    {
        OnClose();

        if (this.OnClick != null)
            this.OnClick(this,  new MenuEventArgs { ClickAction = action} );
    }

    /// <summary>
    /// Closes the menu without raising OnClick.
    /// </summary>
    public void OnClose()
    {   
        this.Close();
    }

    /// <summary>
    /// GameLogic is checked last and overwrites the root object's name, so it wins when both exist.
    /// Returns null when neither is found.
    /// </summary>
    public string GetMachineName()
    {
        string machineName = null;

        SimpleMachineRoot rootObject = FindObjectOfType<SimpleMachineRoot>();
        if (rootObject != null)
        {
            machineName = rootObject.MachineName;
        }

        GameLogic gameLogic = FindObjectOfType<GameLogic>();
        if (gameLogic != null)
        {
            machineName = gameLogic.CurrentSlotMachine.Config.Name;
        }

        return machineName;
    }
    
    /// <summary>
    /// Raised after Close, with the chosen action.
    /// </summary>
    public event EventHandler<MenuEventArgs> OnClick;
    /// <summary>
    /// Raised after any of the three mute toggles.
    /// </summary>
    public event Action OnSoundSettingsChanged;
    /// <summary>
    /// Raised after the tournament toggle flips.
    /// </summary>
    public event Action OnTournamentSettingsChanged;
}
