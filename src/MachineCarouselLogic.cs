/*
 * Mirrors one lobby machine card, matched by machineName, in a carousel slot. Update shows the
 * play button or a level or VIP lock overlay from the card's lock state. Click either opens the
 * card as a lobby click would or queues a dialog naming the unlock level or VIP tier. The card is
 * looked up in Start and looked up again in Update and Click while it is still null.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineCarouselLogic : CarouselLogic
{
    public string machineName = string.Empty;
    public string friendlyName = string.Empty;
    public GameObject PlayNow;
    public GameObject LevelLocked;
    public GameObject PayToUnlock;
    public tk2dTextMesh LevelUnlockText;
    public tk2dTextMesh PriceUnlockText;
    public GameObject VIPLock;
    public tk2dSprite VIPSprite;
    public tk2dTextMesh VIPTierText;
    /// <summary>
    /// Stays null until FindCard finds a card with a matching name.
    /// </summary>
    private LobbyCard m_card;
    /// <summary>
    /// Set once the locked overlay is configured, so that work runs once per locked period instead
    /// of every frame.
    /// </summary>
    private bool m_lockSetup;

    private void Start()
    {
        this.FindCard();
    }

    public override void Click()
    {
        if (m_card == null)
        {
            FindCard();
            if (m_card == null)
            {
                Debug.Log((object) ("couldn't find machine " + machineName));
                return;
            }
        }

        if (m_card.CanShowLock())
        {
            StatsManager.Instance.LogEvent("CarouselMachineLocked", new Dictionary<string, object>()
            {
                {
                    "source",
                    "Lobby"
                }
            }, false, 0L, false, 0.0);
            UILogic uiLogic = Object.FindObjectOfType<UILogic>();
            if (uiLogic == null)
                return;
            // The VIP tier wins over the level only when the card has a real tier, a VIP lock
            // object is assigned and the card allows a VIP lock, which is the same test Update
            // uses; a level of 10 gives "Level 10".
            string text = "Level " + m_card.Level;
            VIPTier vipTier = m_card.VIPTier;
            if (vipTier != null && vipTier.Name != VIPUserEx.VIPLevelNone && (VIPLock != null && m_card.CanShowVIPLock()))
                text = "VIP Tier " + vipTier.Name.ToUpper();
            var str = "This machine unlocks at " + text;

            // Any non-null friendlyName, including the default empty string, replaces the generic
            // wording.
            if (friendlyName != null)
                str = friendlyName + " unlocks at " + text;
            MachineLockDialog machineLockDialog = uiLogic.DialogManager.CreateDialog<MachineLockDialog>("MachineLockDialog", "DialogPrefabs/");
            machineLockDialog.Init(str);
            uiLogic.DialogManager.Queue(machineLockDialog, false);
        }
        else
            m_card.OnClickExternal();
    }

    private void Update()
    {
        if (m_card == null)
            this.FindCard();
        if (m_card == null)
            return;

        // While locked, the overlay is set up on the first frame, and later frames return early.
        if (m_card.CanShowLock())
        {
            if (m_lockSetup)
                return;
            if (PlayNow != null)
                PlayNow.SetActive(false);
            VIPTier vipTier = m_card.VIPTier;
            if (vipTier != null && vipTier.Name != VIPUserEx.VIPLevelNone && (VIPLock != null && m_card.CanShowVIPLock()))
            {
                if (VIPLock != null)
                    VIPLock.SetActive(true);
                if (VIPSprite != null)
                    VIPSprite.GetComponent<tk2dSprite>().SetSprite(vipTier.Name);
                if (VIPTierText != null)
                    VIPTierText.text = vipTier.Name.ToUpper();
                if (LevelLocked != null)
                    LevelLocked.SetActive(false);
            }
            else
            {
                if (LevelLocked != null)
                    LevelLocked.SetActive(true);
                if (LevelUnlockText != null)
                    LevelUnlockText.text = m_card.Level.ToString();
                if (VIPLock != null)
                    VIPLock.SetActive(false);
            }
            if (PayToUnlock != null)
                PayToUnlock.SetActive(false);
            m_lockSetup = true;
        }
        else
        {
            // Clearing the flag makes a later lock rebuild the overlay; the unlocked visuals are
            // reapplied every frame.
            m_lockSetup = false;
            if (PlayNow != null)
                PlayNow.SetActive(true);
            if (LevelLocked != null)
                LevelLocked.SetActive(false);
            if (VIPLock != null)
                VIPLock.SetActive(false);
            if (PayToUnlock != null)
                PayToUnlock.SetActive(false);
        }
    }

    private void FindCard()
    {
        // Takes the first card whose MachineName equals machineName; if none matches, m_card keeps
        // its old value.
        foreach (LobbyCard lobbyCard in Util.FindAllLobbyCards())
        {
            if (!(lobbyCard.MachineName != this.machineName))
            {
                this.m_card = lobbyCard;
                break;
            }
        }
    }
}
