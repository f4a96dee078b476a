/*
 * Coordinates the card-collection feature for the current user. Albums are registered into a
 * name-keyed dictionary, and grants from the first-time dialog, level-ups, spins and purchased
 * resources all pass through ProcessAndShowRocketCardGrant. That method draws distinct random
 * cards, records them on the user, queues a grant dialog, pays any newly earned collection or
 * album rewards and logs a stats event. Init must supply the user and UI before any method that
 * checks IsFeatureEnabled. At least one album must be registered before any grant or album
 * display, since those index Albums directly.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;

public class RocketCardManager {
    private static RocketCardManager instance = null;

    private const string EXPERIMENT = "RocketCardsToggle";
    private const string INITIAL_DROP_KEY = "InitialRocketCardPackGranted";

    private User User;
    private UILogic UI;

    public RocketCardManager() {
        Albums = null;
    }

    /// <summary>
    /// Created lazily on first access. The single instance keeps its albums, user and UI across all
    /// callers.
    /// </summary>
    public static RocketCardManager Instance {
        get {
            return instance ?? (instance = new RocketCardManager());
        }
    }

    public Dictionary<string, RocketCardAlbum> Albums {
        get;
        private set;
    }

    public void Init(User user, UILogic ui) {
        this.User = user;
        this.UI = ui;
    }

    public void ResetAlbum() {
        Albums = null;
    }

    /// <summary>
    /// Registering a second album with the same name replaces the first.
    /// </summary>
    public void RegisterAlbum(RocketCardAlbum album) {
        if (Albums == null) {
            Albums = new Dictionary<string, RocketCardAlbum>();
        }
        Albums[album.Name] = album;
    }

    /// <summary>
    /// Enabled only when the experiment value is positive and the user's level is 8 or higher.
    /// </summary>
    public bool IsFeatureEnabled() {
        return UserManager.Instance.GetExperiment(EXPERIMENT) > 0 && User.Level.LevelNum >= 8;
    }

    public void ShowFTUE(bool grantInitialPack = false) {
        if (IsFeatureEnabled()) {
            RocketCardFTUEDialog ftueRC = UI.DialogManager.CreateDialog<RocketCardFTUEDialog>("RocketCard_FTUE", "DialogPrefabs/");
            ftueRC.Init(grantInitialPack);

            if (grantInitialPack) {
                // The initial pack is granted only once the FTUE dialog closes. Setting the flag
                // at that point keeps GrantInitialRocketCards from showing the dialog again.
                ftueRC.OnDialogClosed += () => {
                    ProcessAndShowRocketCardGrant("ftue", RocketCardDropType.REGULAR);
                    User.SetFlag(INITIAL_DROP_KEY);
                };
            }

            UI.DialogManager.Queue(ftueRC, false);
        }
    }

    public void ShowAlbum(string albumName = null, string collection = null) {
        if (IsFeatureEnabled()) {
            // Without a name, the first value in the dictionary's enumeration is used.
            RocketCardAlbum album = albumName != null ? Albums[albumName] : Albums.Values.ToList()[0];
            if (UI != null) {
                RocketCardAlbumDialog resDialog = UI.DialogManager.CreateDialog<RocketCardAlbumDialog>("RocketCard_Album", "DialogPrefabs/");
                resDialog.Init(User, album);

                if (collection != null) {
                    resDialog.JumpToCollection(collection);
                }

                UI.DialogManager.Queue(resDialog, false);
            }
        }
    }

    public void ShowGrant(List<RocketCardModel> cards, RocketCardDropType dropType, bool multipleDrop = false) {
        if (IsFeatureEnabled() && UI != null) {
            RocketCardGrantDialog resDialog = UI.DialogManager.CreateDialog<RocketCardGrantDialog>("RocketCard_GrantCards", "DialogPrefabs/");
            resDialog.Init(cards, dropType, multipleDrop);
            UI.DialogManager.Queue(resDialog, false);
        }
    }

    public bool ProcessRocketCardFromResourceGrant(Resource grant) {
        if (IsFeatureEnabled()) {
            if (grant.Name.Contains("RocketCard")) {
                for (int i = 0; i < grant.Count; i++) {
                    // Each unit of the resource is one separate grant. multipleDrop is true for
                    // every grant but the last, so a Count of 3 passes true, true, false.
                    ProcessAndShowRocketCardGrant("resource_grant", RocketCardDropType.FromString(grant.Name), grant.Count > 1 && (i < grant.Count - 1));
                }
                return true;
            }
            return false;
        }
        return false;
    }

    public void GrantInitialRocketCards() {
        if (IsFeatureEnabled() && !User.HasFlag(INITIAL_DROP_KEY)) {
            ShowFTUE(true);
        }
    }

    public void GrantLevelUpRocketCards() {
        if (IsFeatureEnabled() && User.Level.RocketCardGrant > 0) {
            // The level's grant number is read as a card count, so 5 gives a pack, 3 a regular
            // drop and any other positive number a single card.
            RocketCardDropType rcdt = RocketCardDropType.FromInt(User.Level.RocketCardGrant);
            ProcessAndShowRocketCardGrant("level_up", rcdt);
        }
    }

    public void GrantSpinRocketCards(int bet, string albumName = null) {
        if (IsFeatureEnabled()) {
            var rcgcAlbum = albumName != null ? Albums[albumName] : Albums.Values.ToList()[0];
            if (rcgcAlbum.CanDropRocketCardForBet(bet)) {
                ProcessAndShowRocketCardGrant("spin", RocketCardDropType.REGULAR, false, rcgcAlbum.Name);
            }
        }
    }

    public string GetRewardStringForPackage(PurchasePackage package, bool onlyNumber = false) {
        foreach (Resource res in package.CalculateAllResourcesGranted()) {
            if (res.Name.Contains("RocketCard")) {
                string rcNum = "+" + res.Count;
                // Only the first resource whose name contains "RocketCard" is reported; a Count of
                // 2 gives "+2 Packs!" or "+2 Fortune Packs!". Null means the package grants no
                // cards.
                return onlyNumber ? rcNum + " Packs!" : rcNum + " Fortune Packs!";
            }
        }

        return null;
    }

    /* Internal functions */
    private List<RocketCardModel> ProcessAndShowRocketCardGrant(string source, RocketCardDropType dropType = null, bool multipleDrop = false, string albumName = null) {
        if (dropType == null) {
            dropType = RocketCardDropType.INDIVIDUAL;
        }

        List<RocketCardModel> cards = new List<RocketCardModel>();
        RocketCardAlbum rcgcAlbum = albumName != null ? Albums[albumName] : Albums.Values.ToList()[0];
        // A null draw, or a card already in this grant, is redrawn by undoing the counter step, so
        // the list holds dropType.Value distinct cards when the loop ends. Each accepted card is
        // added to the user right away.
        for (int i = 0; i < dropType.Value; i++) {
            RocketCardModel newCard = RandomlySelectRocketCard(rcgcAlbum.Name);
            if (newCard != null && !cards.Contains(newCard)) {
                newCard.UserCollect(User);
                cards.Add(newCard);
            } else {
                i--;
            }
        }
        ShowGrant(cards, dropType, multipleDrop);

        // Completion is checked after the grant dialog is queued, so any reward dialogs are queued
        // behind it.
        InspectAlbumForCompletion(rcgcAlbum);

        StatsManager.Instance.LogEvent("RocketCardPackGrant", new Dictionary<string, object> {
            { "Source", source },
            { "GrantType", dropType.Name }
        });

        return cards;
    }

    private void ProcessAndShowCollectionReward(RocketCardCollection collection) {
        if (!collection.HasUserCollectedReward(User)) {
            collection.CollectReward(User);
            ShowCompletion(collection.CompletionBonus);
        }
    }

    private void ProcessAndShowAlbumReward(RocketCardAlbum album) {
        if (!album.HasUserCollectedReward(User)) {
            album.CollectReward(User);
            ShowCompletion(album.CompletionBonus);
        }
    }

    private void ShowCompletion(long amount) {
        if (UI != null) {
            RocketCardCompletionDialog completionDialog = UI.DialogManager.CreateDialog<RocketCardCompletionDialog>("RocketCard_Complete", "DialogPrefabs/");
            completionDialog.Init(amount);
            UI.DialogManager.Queue(completionDialog, false);
        }
    }

    private RocketCardModel RandomlySelectRocketCard(string albumName = null) {
        if (albumName != null) {
            return Albums[albumName].RandomlySelectRocketCard();
        } else {
            return Albums.Values.ToList()[0].RandomlySelectRocketCard();
        }
    }

    private void InspectAlbumForCompletion(RocketCardAlbum album) {
        List<RocketCardCollection> completedCollections = new List<RocketCardCollection>();
        // A completed collection's reward is collected only while HasUserCollectedReward is false
        // for it. The album reward follows once every collection is complete, and an album with no
        // collections counts as complete.
        foreach (RocketCardCollection collection in album.Collections) {
            if (collection.HasUserCollected(User)) {
                completedCollections.Add(collection);
                ProcessAndShowCollectionReward(collection);
            }
        }

        if (completedCollections.Count == album.Collections.Count) {
            ProcessAndShowAlbumReward(album);
        }
    }
}
