/*
 * Lays out lobby machine cards in a horizontally scrolling grid and draws only the columns inside
 * an eight-column window around a focused column. PopulateWithFilter builds the item list and
 * passes it to Populate. That list has sale and feature cards first, then the filtered layout,
 * minus promo machines the user has not seen. ToggleVisibleCards recycles cards that leave the
 * window and calls Populate again. Populate redraws only the newly exposed columns. Cards come
 * from a per-size pool of deactivated instances. EnabledCards records which placed cards later
 * recycling, shining and lookups walk.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Engine;
using EngineMachine = Engine.LobbyItem;

public class LobbyPage : MonoBehaviour
{
    /// <summary>
    /// The visible window runs from focused-3 up to focused+5, exclusive: focused column 5 draws
    /// columns 2 through 9. Populate and RecycleCardsOutsideOfFocus must keep using the same
    /// bounds, or cards get recycled and never redrawn.
    /// </summary>
    private const int DRAW_OFFSET_LEFT = -3;
    private const int DRAW_OFFSET_RIGHT = 5;
    public float SingleCardWidth;
    public float SingleCardHeight;
    /// <summary>
    /// Total column count of the last full layout walk, including columns that were not drawn.
    /// ToggleVisibleCards uses it to reject out-of-range focus values.
    /// </summary>
    public int Columns;
    public float YOffsetSmallCard;
    public float YOffsetTallCard;
    public float YOffsetDeluxeSmallCard = -4.6f;

    public Action<LobbyCard> OnCardClick { get; set; }

    public Transform CardParent;
    public LobbyCard SingleCardPrefab;
    public LobbyCard TallCardPrefab;
    public LobbyCard BigCardPrefab;
    public LobbyCard DeluxeSmallCardPrefab;
    public VIPBannerLogic VIPLobbyCard;

    public string CurrentFavoriteMachinesString = string.Empty;
    public List<LobbyItem> FavoriteLobbyItems = new List<LobbyItem>();

    protected List<EngineMachine> Config { get; set; }

    /// <summary>
    /// Pool of inactive card instances, keyed by card size. It is filled by RecycleCardInstance and
    /// drained by GetCardInstance.
    /// </summary>
    Dictionary<CardSize, List<LobbyCard>> LobbyCardStore = new Dictionary<CardSize, List<LobbyCard>>();

    protected LobbyCard[] Cards1x1 { get; set; }
    protected LobbyCard[] Cards1x2 { get; set; }
    protected LobbyCard[] Cards2x2 { get; set; }
    protected int NextShineCardIndex { get; set; }

    public LobbyPage()
    {
        // Created here so AddCard and the recycling methods can use the list before any
        // population.
        EnabledCards = new List<LobbyCard>();
    }

    void Start ()
    {

    }

    public List<LobbyCard> EnabledCards { get; set; }

    public Action<float> CenterOnCard { get; set; }

    public LobbyCard MostRecentlyUnlockedCard { get; set; }

    /// <summary>
    /// These are static, so the three featured cards are shared by every LobbyPage instance. Each
    /// new featured insertion recycles the previous three.
    /// </summary>
    public static LobbyCard FeaturedPointer { get; set; }
    public static LobbyCard FeaturedCardSingle { get; set; }
    public static LobbyCard FeaturedCardTall { get; set; }

    /// <summary>
    /// Picks the next card to shine by stepping a fixed stride through EnabledCards. Null entries
    /// are skipped without shining anything.
    /// </summary>
    public void ShineRandom()
    {
        if (EnabledCards == null || EnabledCards.Count == 0)
        {
            return;
        }

        // Steps the index by 811 modulo the card count. With 10 cards and index 3, (3+811)%10 = 4.
        // The index stays in range even though Populate seeds it from Config.Count rather than
        // EnabledCards.Count.
        NextShineCardIndex = (NextShineCardIndex + 811) % EnabledCards.Count;
        if (EnabledCards[NextShineCardIndex] != null)
        {
            EnabledCards[NextShineCardIndex].Shine();
        }
    }
    
    /// <summary>
    /// -1 means nothing is drawn yet, so the next Populate draws the whole window instead of only
    /// the difference.
    /// </summary>
    public int PreviousFocusedColumn = -1;

    /// <summary>
    /// Walks every item to compute each card's column and row (y 0 top, 1 bottom), but only creates
    /// cards whose column falls in the visible range. The walk always covers all items, so Columns
    /// reflects the full layout.
    /// </summary>
    public virtual void Populate(List<EngineMachine> layoutConfig, int focusedColumn = 1)
    {
        Config = layoutConfig;

        int columnsVisibleLeft = focusedColumn + DRAW_OFFSET_LEFT;
        int columnsVisibleRight = focusedColumn + DRAW_OFFSET_RIGHT;
        // On later calls, the window is clipped to the columns that just came into view. Moving
        // focus from 5 (window [2,10)) to 7 (window [4,12)) gives left=max(4,10)=10 and
        // right=max(12,10)=12, so only columns 10 and 11 are drawn. Moving back from 7 to 5 gives
        // [2,4).
        if (PreviousFocusedColumn != -1)
        {
            if (focusedColumn == PreviousFocusedColumn)
            {
                // Same focus as last time means every visible card is already placed.
                return;
            }

            int prevColumnsVisibleLeft = PreviousFocusedColumn + DRAW_OFFSET_LEFT;
            int prevColumnsVisibleRight = PreviousFocusedColumn + DRAW_OFFSET_RIGHT;
            if (focusedColumn > PreviousFocusedColumn)
            {
                columnsVisibleLeft = Math.Max(columnsVisibleLeft, prevColumnsVisibleRight);
                columnsVisibleRight = Math.Max(columnsVisibleRight, prevColumnsVisibleRight);
            }
            else
            {
                columnsVisibleLeft = Math.Min(columnsVisibleLeft, prevColumnsVisibleLeft);
                columnsVisibleRight = Math.Min(columnsVisibleRight, prevColumnsVisibleLeft);
            }
        }

        PreviousFocusedColumn = focusedColumn;

        // Random.Range with ints excludes the maximum, giving 0 to Count-1. An empty Config yields
        // 0.
        NextShineCardIndex = UnityEngine.Random.Range(0, Config.Count);

        List<BundleDescription> bundles = ConfigManager.Instance.Bundles;

        int column = 0;
        int y = 0;
        
        for (int i = 0; i < Config.Count; i++)
        {
            // While the featured card occupies the early columns (column < 8), the featured
            // machine's normal entry is skipped by advancing to the next item. If it is the last
            // item, the loop ends.
            if (UserManager.Instance.GetExperiment("FeaturedMachine") == 1)
            {
                if (UserManager.Instance.User.FeaturedMachines.Count > 0 && UserManager.Instance.User.Level.LevelNum > 
                    7 && column < 8 && Config[i].Name == UserManager.Instance.User.FeaturedMachines[0])
                {
                    if (i < Config.Count - 1)
                    {
                        i += 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            LobbyItem lobbycard = Config[i];
            BundleDescription machineBundle = bundles.FirstOrDefault(b => b.Name == lobbycard.Name);
            // A Tall or Big card cannot start in the bottom row, so it moves to the top of the
            // next column.
            if ((lobbycard.Size == CardSize.Tall || lobbycard.Size == CardSize.Big) && y == 1)
            {
                column++;
                y = 0;
            }
            else if(CanAttachMachineEvent(lobbycard.Name))
            {
                if (y == 0)
                {
                    y = 1;
                }
                else
                {
                    column++;
                }
            }

            bool show = false;
            if (column >= columnsVisibleLeft && column < columnsVisibleRight)
            {
                show = true;
            }

            // Column 3 is reserved for the featured machine. The check runs once because column is
            // bumped to 4 right after. If a Big card jumps column from 2 to 4, no featured column
            // is inserted.
            if (UserManager.Instance.GetExperiment("FeaturedMachine") == 1)
            {
                if (UserManager.Instance.User.FeaturedMachines.Count > 0 && UserManager.Instance.User.Level.LevelNum > 
                    7 && column == 3)
                {
                    if (show)
                    {
                        string featuredMachine = UserManager.Instance.User.FeaturedMachines[0];
                        BundleDescription featuredMachineBundle = bundles.FirstOrDefault(b => b.Name == featuredMachine);
                        LobbyItem featuredMachineLobbyItem = Config.FirstOrDefault(c => c.Name == featuredMachine);
                        // Three cards are built for the featured machine: a pointer in the top
                        // row, a single card in the bottom row, and a tall card. Only the ones
                        // matching the machine's real size stay active. A machine of another size
                        // gets no cards, but the event is still logged and the column still
                        // reserved.
                        if (featuredMachineLobbyItem != null)
                        {
                            if(featuredMachineLobbyItem.Size == CardSize.Single || featuredMachineLobbyItem.Size == CardSize.Tall)
                            {
                                // The previous featured cards are not in EnabledCards, so they are
                                // returned to the pool here instead of by the page's recycling
                                // methods.
                                if (FeaturedPointer != null) RecycleCardInstance(FeaturedPointer);
                                if (FeaturedCardSingle != null) RecycleCardInstance(FeaturedCardSingle);
                                if (FeaturedCardTall != null) RecycleCardInstance(FeaturedCardTall);
                                FeaturedPointer = AddCard(column, new LobbyItem()
                                    {
                                        Name = featuredMachine,
                                        Size = CardSize.Single,
                                        IsNew = false,
                                    }, featuredMachineBundle, 0, LobbyCard.CardState.FeaturedPointer);
                                FeaturedCardSingle = AddCard(column, new LobbyItem()
                                    {
                                        Name = featuredMachine,
                                        Size = CardSize.Single,
                                        IsNew = false,
                                    }, featuredMachineBundle, 1, LobbyCard.CardState.Featured);
                                FeaturedCardTall = AddCard(column, new LobbyItem()
                                    {
                                        Name = featuredMachine,
                                        Size = CardSize.Tall,
                                        IsNew = false,
                                    }, featuredMachineBundle, 0, LobbyCard.CardState.Featured);

                                switch(featuredMachineLobbyItem.Size)
                                {
                                    case CardSize.Tall:
                                        FeaturedPointer.gameObject.SetActive(false);
                                        FeaturedCardSingle.gameObject.SetActive(false);
                                        break;
                                    case CardSize.Single:
                                        FeaturedCardTall.gameObject.SetActive(false);
                                        break;
                                }
                            }
                        }

                        StatsManager.Instance.LogEvent("FeaturedMachineDisplayed",
                            new Dictionary<string, object> {{"machine", UserManager.Instance.User.FeaturedMachines[0]}}, false, 0L, false, 0.0);
                    }
                    column += 1;
                }
            }

            // VIP machines (VIPTier > 0) map New to ShowAsVIP and others to CanClaimVIP. Non-VIP
            // machines map New to New and others to Default.
            CardSize cardSize = lobbycard.Size;
            LobbyCard.CardState cardState = LobbyCard.CardState.Default;
            if (lobbycard.VIPTier > 0)
            {
                cardState = (lobbycard.IsNew) ? LobbyCard.CardState.ShowAsVIP : LobbyCard.CardState.CanClaimVIP;
            }
            else
            {
                cardState = (lobbycard.IsNew) ? LobbyCard.CardState.New : LobbyCard.CardState.Default;
            }

            if (show)
            {
                LobbyCard instance = AddCard(column, lobbycard, machineBundle, y, cardState);
                if (instance == null)
                {
                    // When no instance is produced, continue skips the column advance below, so
                    // the next item takes this slot.
                    continue;
                }
            }
            // Tall takes one full column and Big takes two. Single-height cards flip the row, and
            // the column advances after a bottom-row card or any badged card.
            switch (cardSize)
            {
                case CardSize.Tall:
                    column += 1;
                    break;
                    
                case CardSize.Big:
                    column += 2;
                    break;
                    
                default:
                    y = (y + 1) % 2;
                    if(y ==0 || CanAttachMachineEvent(lobbycard.Name))
                    {
                        column++;
                    }
                    break;
            }
        }

        // A column holding only a top-row card still counts. For example, three singles end at
        // column 1 with y=1, giving Columns = 2.
        if (y == 1)
        {
            column += 1;
        }
        
        Columns = column;
    }

    /// <summary>
    /// Rebuilds the page from scratch for a filter name. "All" and "Favorites" are handled
    /// specially. Any other name selects items tagged with it.
    /// </summary>
    public void PopulateWithFilter(string filter = "All")
    {
        // Recycling first also resets PreviousFocusedColumn, so Populate draws the full default
        // window around column 1.
        RecycleAllCards();

        List<LobbyItem> lobbyLayout = ConfigManager.Instance.LobbyLayout;
        List<LobbyItem> finalLobbyItems = new List<LobbyItem>();

        finalLobbyItems.AddRange(GetLobbyItemsFromModifiers(filter));

        List<LobbyItem> itemsToAdd = new List<LobbyItem>();
        // When the ExplicitAllPage experiment is 1, "All" falls through to the tag branch and
        // shows only items tagged "All".
        if (filter == "All" && UserManager.Instance.GetExperiment("ExplicitAllPage") != 1)
        {
            itemsToAdd.AddRange(lobbyLayout);
        }
        else if (filter == "Favorites")
        {
            // The favorites list is rebuilt only when the user's favorites string has changed
            // since the last build. Otherwise the cached FavoriteLobbyItems is reused.
            if (CurrentFavoriteMachinesString != UserManager.Instance.GetFavoriteMachinesString())
            {
                List<string> favorites = UserManager.Instance.GetFavoriteMachines();
                List<LobbyItem> favoritesLobbyItems = new List<LobbyItem>();
                foreach (var item in lobbyLayout)
                {
                    // This keeps layout order and only the first layout entry for each favorite
                    // name.
                    if (favorites.Contains(item.Name) && favoritesLobbyItems.FindAll(c => c.Name == item.Name).Count == 0)
                    {
                        favoritesLobbyItems.Add(item);
                    }
                }

                FavoriteLobbyItems = favoritesLobbyItems;
                CurrentFavoriteMachinesString = UserManager.Instance.GetFavoriteMachinesString();
            }

            itemsToAdd.AddRange(FavoriteLobbyItems);
        }
        else
        {
            var filteredLayout = lobbyLayout.FindAll(c => c.Filters.Contains(filter));
            if (filteredLayout.Count == 0)
            {
                // An unknown tag leaves the page empty, because cards were already recycled.
                // Populate is not called, so Config and Columns keep their previous values.
                return;
            }

            itemsToAdd.AddRange(filteredLayout);
        }

        finalLobbyItems.AddRange(FilterOutInvalidEventMachines(itemsToAdd));

        Populate(finalLobbyItems);
    }

    /// <summary>
    /// Builds the Big promotional cards placed ahead of the normal layout. They are produced only
    /// for the "All" filter, so other filters get an empty list.
    /// </summary>
    public List<LobbyItem> GetLobbyItemsFromModifiers(string filter = "All")
    {
        List<LobbyItem> lobbyItems = new List<LobbyItem>();
        List<LobbyItem> masterLobbyLayout = ConfigManager.Instance.LobbyLayout;
        if (filter == "All")
        {
            List<StartSaleModifier> saleMods = Modifier.GetAllActive<StartSaleModifier>();

            if(saleMods != null && saleMods.Count > 0)
            {
                foreach(StartSaleModifier mod in saleMods)
                {
                    LobbyItem saleItem = new SpecialLobbyCardItem()
                    {
                        Name = mod.SaleName,
                        ImageUrl = mod.LobbyCard
                    };

                    // A sale with a promo key opens that promo's dialog, unless it asks for the
                    // default dialog. Otherwise the card opens the sales dialog.
                    if(mod.PromoKey != null && !mod.UseDefaultDialog)
                    {
                        (saleItem as SpecialLobbyCardItem).PromoKey = mod.PromoKey;
                        (saleItem as SpecialLobbyCardItem).Action = SpecialLobbyCardClickAction.OpenPromoDialog;

                    }
                    else
                    {
                        (saleItem as SpecialLobbyCardItem).Action = SpecialLobbyCardClickAction.OpenSalesDialog;
                    }

                    (saleItem as SpecialLobbyCardItem).Size = CardSize.Big;

                    lobbyItems.Add(saleItem);
                }
            }

            List<FeatureAndReleaseMachine> featureMods = Modifier.GetAllActive<FeatureAndReleaseMachine>();

            if(featureMods != null && featureMods.Count > 0)
            {
                foreach(var featureMod in featureMods)
                {
                    if (featureMod.Machines != null && featureMod.Machines.Count > 0)
                    {
                        // Only the first machine listed by each feature modifier gets a card. If
                        // that name is not in the master layout, the modifier adds nothing.
                        LobbyItem firstMachine = masterLobbyLayout.FindAll(c => c.Name == featureMod.Machines[0]).FirstOrDefault();

                        if (firstMachine != null)
                        {
                            LobbyItem machineItem = new SpecialLobbyCardItem()
                            {
                                Name = firstMachine.Name,
                                ImageUrl = featureMod.LobbyCard,
                                Action = SpecialLobbyCardClickAction.OpenMachine
                            };

                            (machineItem as SpecialLobbyCardItem).Size = CardSize.Big;
                            lobbyItems.Add(machineItem);
                        }

                    }
                }
            }
        }
        return lobbyItems;
    }

    /// <summary>
    /// Removes promo-released machines the user has not yet seen the unlocking event for. Order is
    /// kept, and items not flagged IsPromoReleased always pass.
    /// </summary>
    public List<LobbyItem> FilterOutInvalidEventMachines(List<LobbyItem> lobbyItems)
    {
        List<LobbyItem> remainingItems = new List<LobbyItem>();
        foreach (LobbyItem item in lobbyItems)
        {
            if(item.IsPromoReleased)
            {
                // A promo-released machine with no entry in the unlock-to-event map is dropped as
                // well.
                if (GameEventManager.Instance.MachineUnlockToEventDict.ContainsKey(item.Name))
                {
                    string eventKey = GameEventManager.Instance.MachineUnlockToEventDict[item.Name];
                    if (UserManager.Instance.User.SeenPromotionalEvents.Contains(eventKey))
                    {
                        remainingItems.Add(item);
                    }
                }
            }
            else
            {
                remainingItems.Add(item);
            }
        }

        return remainingItems;
    }

    /// <summary>
    /// Takes a pooled or new card of the item's size, computes its local position from column and
    /// row, and fills it via PopulateCard.
    /// </summary>
    LobbyCard AddCard(int column, LobbyItem card, BundleDescription bundle, int y, LobbyCard.CardState cardState)
    {
        //check if there is any modifier that temporarily unlocks all machines
        UnlockMachinesModifier allUnlockMod = Modifier.GetFirstActive<UnlockMachinesModifier>();
        // An unlock modifier counts as unlocking everything when its machine list contains "All".
        bool allUnlocked = (allUnlockMod != null) && (Radical.IndexOf(allUnlockMod.Machines, "All") != -1);

        float xPos = 0;
        float yPos = 0;

        LobbyCard instance = null;

        switch (card.Size)
        {
            case CardSize.Big:
                instance = GetCardInstance(card.Size);
                // A Big card spans two columns, so its x is shifted right by half a card width
                // from its first column.
                xPos = column * SingleCardWidth +
                       SingleCardWidth / 2;
                // Tall and Big cards ignore y and sit half a card height lower, plus the tall
                // offset, spanning both rows.
                yPos = -SingleCardHeight / 2f + YOffsetTallCard;

                break;
            case CardSize.Tall:
                instance = GetCardInstance(card.Size);
                xPos = column * SingleCardWidth;
                yPos = -SingleCardHeight / 2f + YOffsetTallCard;
                break;
            case CardSize.DeluxeSmall:
                instance = GetCardInstance(card.Size);
                xPos = column * SingleCardWidth;
                // Row 1 sits one card height below row 0. With SingleCardHeight 2, row 0 is at the
                // offset and row 1 at offset-2.
                yPos = (y) * (-SingleCardHeight) + YOffsetDeluxeSmallCard;
                // Only the single-height sizes get event badges.
                AttachMachineEvent(instance, card.Name);
                break;
            case CardSize.Single:
                instance = GetCardInstance(card.Size);
                xPos = column * SingleCardWidth;
                yPos = (y) * (-SingleCardHeight) + YOffsetSmallCard;
                AttachMachineEvent(instance, card.Name);
                break;
        }

        if (instance == null)
        {
            return null;
        }

        PopulateCard(bundle, card, cardState, instance, xPos, yPos, allUnlocked, allUnlockMod);

        instance.Column = column;

        return instance;
    }

    /// <summary>
    /// Moves the card under CardParent, configures it, wires its callbacks and records lock
    /// history. Non-featured cards go into EnabledCards.
    /// </summary>
    void PopulateCard(BundleDescription bundle, LobbyItem lobbyItem, LobbyCard.CardState cardState,  LobbyCard instance, float xPos, float yPos, bool allUnlocked, UnlockMachinesModifier unlockMod)
    {
        instance.transform.parent = CardParent;
        instance.transform.localPosition = new Vector3(xPos, yPos);

        bool isMachineGoal = false;
        if (ChallengeManager.Instance.ActiveChallenge != null && bundle != null)
        {
            // The card is marked as a goal only during an active challenge with a known bundle. It
            // qualifies when the unlock modifier lists the machine or the challenge targets it.
            isMachineGoal = (unlockMod != null && Radical.IndexOf(unlockMod.Machines, bundle.Name) != -1) ||
                            Radical.IndexOf(ChallengeManager.Instance.ActiveChallenge.TargetMachines.ToArray(), bundle.Name) != -1;
        }

        instance.Populate(bundle, lobbyItem, isMachineGoal, cardState);
        instance.OnClick += b =>
        {
            if (OnCardClick != null)
            {
                OnCardClick(instance);
            }
        };
        instance.CenterOn = t =>
        {
            // CenterOnCard must be assigned before a card invokes CenterOn. The card's x is passed
            // plus one card width.
            CenterOnCard(t.localPosition.x + SingleCardWidth);
        };
        
        if (bundle != null)
        {
            // If the last recorded status for this machine was true and the card now reports a
            // natural unlock, it becomes MostRecentlyUnlockedCard. The last such card in layout
            // order wins.
            if (UserManager.Instance.LastLobbyStatus.ContainsKey(bundle.Name))
            {

                bool lastCardStatus = UserManager.Instance.LastLobbyStatus[bundle.Name];

                if (instance.WasNaturallyUnlocked() && lastCardStatus)
                {
                    MostRecentlyUnlockedCard = instance;
                }
                
            }
            
            // The current CanShowLock value is stored so the next population can compare against
            // it.
            UserManager.Instance.LastLobbyStatus[bundle.Name] = instance.CanShowLock();
        }

        if (cardState != LobbyCard.CardState.Featured && cardState != LobbyCard.CardState.FeaturedPointer) //don't want to count these cases as they won't be recycled when page is changed
        {
            EnabledCards.Add(instance);
        }
    }
    
    /// <summary>
    /// Reuses the oldest pooled card of the requested size, reactivating it. With no pooled card,
    /// it instantiates the matching prefab under this page.
    /// </summary>
    LobbyCard GetCardInstance(CardSize size)
    {
        LobbyCard cardInstance;
        if (LobbyCardStore.ContainsKey(size) && LobbyCardStore[size].Count > 0)
        {
            cardInstance = LobbyCardStore[size][0];
            LobbyCardStore[size].RemoveAt(0);

            cardInstance.gameObject.SetActive(true);
        }
        else
        {
            UnityEngine.Object cardPrefab = null;

            switch (size)
            {               
                case CardSize.Big:
                    cardPrefab = BigCardPrefab;
                    break;
                case CardSize.Tall:
                    cardPrefab = TallCardPrefab;
                    break;
                case CardSize.DeluxeSmall:
                    cardPrefab = DeluxeSmallCardPrefab;
                    break;
                case CardSize.Single:
                    cardPrefab = SingleCardPrefab;
                    break;            
            }
            var cardScale = (cardPrefab as LobbyCard).transform.localScale;
            var instanceObject = Util.InstantiateOnParent((cardPrefab as LobbyCard).gameObject, transform);
            cardInstance = instanceObject.GetComponent<LobbyCard>();
            // The prefab's local scale is copied back onto the new instance after instantiating
            // under the page's transform.
            cardInstance.transform.localScale = cardScale;
        }

        return cardInstance;
    }

    /// <summary>
    /// Deactivates a card and files it under its own size, creating the pool bucket on first use.
    /// It does not touch EnabledCards, so callers remove the card themselves.
    /// </summary>
    void RecycleCardInstance(LobbyCard card)
    {
        if (!LobbyCardStore.ContainsKey(card.Size))
        {
            LobbyCardStore[card.Size] = new List<LobbyCard>();
        }

        LobbyCardStore[card.Size].Add(card);
        card.gameObject.SetActive(false);
    }
    public List<LobbyCard> GetEnabledCards()
    {
        return EnabledCards;
    }

    public int GetNearestColumn(float pos)
    {
        // Content scrolls left, so positions are negated before dividing. Math.Round rounds halves
        // to even: with width 2, pos -5 gives 2.5, which becomes 2, and pos -7 gives 3.5, which
        // becomes 4.
        return (Int32)Math.Round(-pos/SingleCardWidth);
    }

    /// <summary>
    /// Recycling before Populate returns cards that left the window to the pool, so the newly
    /// exposed columns can reuse them.
    /// </summary>
    public void ToggleVisibleCards(int col)
    {   
        if (col < 0 || col >= Columns)
        {
            return;
        }

        RecycleCardsOutsideOfFocus(col);
        Populate(Config, col);
    }

    /// <summary>
    /// True only when the machine has an active event whose metadata asks for a badge.
    /// </summary>
    bool CanAttachMachineEvent(string machine)
    {
        MachineEvent activeEvent = MachineEventManager.Instance.GetActiveEventForMachine(machine);
        return activeEvent != null ? activeEvent.Metadata.ShowBadge : false;
    }

    /// <summary>
    /// Shows and sets the badge when the event wants one and both badge objects exist. Otherwise
    /// the badge is hidden, since a pooled card may still show one from earlier use.
    /// </summary>
    void AttachMachineEvent(LobbyCard lobbyCard, string machine)
    {
        MachineEvent activeEvent = MachineEventManager.Instance.GetActiveEventForMachine(machine);
        if (activeEvent != null && activeEvent.Metadata.ShowBadge && lobbyCard.MachineEventBadge != null && lobbyCard.MachineEventBadgeFront != null)
        {
            lobbyCard.MachineEventBadge.gameObject.SetActive(true);
            lobbyCard.MachineEventBadgeFront.SetSprite(activeEvent.Metadata.LobbyCardBadgeSprite);
        }
        else if (lobbyCard.MachineEventBadge != null)
        {
            lobbyCard.MachineEventBadge.gameObject.SetActive(false);
        }
    }

    public void RecycleAllCards()
    {
        // Resetting this makes the next Populate draw the whole window rather than a clipped
        // difference.
        PreviousFocusedColumn = -1;
        foreach (var lobbyCard in EnabledCards)
        {
            RecycleCardInstance(lobbyCard);
        }
        EnabledCards.Clear();
    }
    /// <summary>
    /// Recycles placed cards whose column lies outside the window for the given focus, using the
    /// same bounds as Populate.
    /// </summary>
    public void RecycleCardsOutsideOfFocus(int focusedColumn)
    {
        int columnsVisibleLeft = focusedColumn + DRAW_OFFSET_LEFT;
        int columnsVisibleRight = focusedColumn + DRAW_OFFSET_RIGHT;

        List<LobbyCard> cardsToBeRemoved = new List<LobbyCard>();
        foreach (var lobbyCard in EnabledCards)
        {
            if (lobbyCard.Column >= columnsVisibleLeft && lobbyCard.Column < columnsVisibleRight)
            {
                continue;
            }

            cardsToBeRemoved.Add(lobbyCard);
            RecycleCardInstance(lobbyCard);
        }

        // Removal happens after the loop because changing EnabledCards inside its foreach would
        // throw.
        foreach (var removedCard in cardsToBeRemoved)
        {
            EnabledCards.Remove(removedCard);
        }
    }
}
