/*
 * Runs a match-style pick bonus whose outcome is fixed before any click. Init checks the feature
 * type, spawns one pick item at each location and prepares the meters. DoSpin asks PickFeature for
 * the whole result, sums credit winnings and subscribes every item. Each click reveals the next
 * predetermined pick, whichever item was clicked. The last pick animates the matching items and
 * starts the exit coroutine. That coroutine rolls up the total, refreshes credits, hides this
 * view, raises OnEnd and destroys the items.
 */
using Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MatchXBonusFeatureView : MonoBehaviour
{
    public GameObject PickableObject;
    public Transform[] PickableLocations;
    SimpleMatchThreePickItem[] PickableItems;

    public GameObject LosePrefab, WinPrefab, BigWinPrefab;

    public CreditAmountTarget BetAmountTarget;
    public CreditAmountTarget MultiplierTotalDisplay;
    public float MultiplierCountUpDelay;
    public float MultiplierCountUpTime;


    List<GameObject> SpawnedObjects = new List<GameObject>();
    MatchXPickFeature PickFeature { get; set; }
    WaitForSelectionOperation SelectOperation { get; set; }
    double TotalWinnings { get; set; }
    public string WinningAsset { get; set; }
    double BetAmount;

    Queue<PickRandomResult> Picks { get; set; }
    int TotalPicks { get; set; }
    Resource WinningResource { get; set; }

    List<Resource> Winnings;
    List<Resource> NonWinnings;
    List<SimpleMatchThreePickItem> MatchingItems { get; set; }
    List<PickRandomResult> AllPicks { get; set; }

    SimpleMachineRoot Root;

    public List<MatchThreeEventMeter> EventMeters;

    public CreditAmountTarget RollupObject;
    public tk2dSprite RollupTitleSprite;

    public float TimeToWaitAfterEndBonus = 2f;

    public Action<double> OnEnd { get; set; }

    /// <summary>
    /// Throws InvalidOperationException unless the feature is a MatchXPickFeature.
    /// </summary>
    public void Init(BasicBonusFeature feature, SimpleMachineRoot root)
    {
        if (!(feature is MatchXPickFeature))
        {
            throw new System.InvalidOperationException("MatchXBonusFeatureView (View) must have a MatchXPickFeature instance. Is the config correct?");
        }

        PickFeature = feature as MatchXPickFeature;

        PickableItems = new SimpleMatchThreePickItem[PickableLocations.Length];
        Root = root;
        SetPickables();

        EventMeters.ForEach(e =>
            {
                e.Init();
            });

        if (MultiplierTotalDisplay != null)
            MultiplierTotalDisplay.SetAmount(0);

        StatsManager.Instance.QuickEvent("MatchXBasicBonusStart");
    }

    public void OnEnable()
    {

    }

    /// <summary>
    /// Puts one instance at each location, centred on that location's origin.
    /// </summary>
    public void SetPickables()
    {
        for (int i = 0; i < PickableLocations.Length; i++)
        {
            PickableItems[i] = Util.InstantiateOnParent(PickableObject, PickableLocations[i]).GetComponent<SimpleMatchThreePickItem>();
            PickableItems[i].transform.localPosition = Vector3.zero;
        }
    }

    public void DoSpin(double betAmount)
    {
		BetAmount = betAmount;

        // Each meter shows the multiplier of the result with the same asset name, times the bet.
        // For example, multiplier 5 with a bet of 200 shows 1000.
        EventMeters.ForEach(e => e.SetAmount(
            (PickFeature.Config.PossibleResults.Where(s => s.Asset == e.assetName).FirstOrDefault().Multiplier * betAmount)
            .CreditFormat(false, false, Util.DecimalFormat.NoDecimals)));

        
        User user = UserManager.Instance.User;
        TotalWinnings = 0;
        MatchingItems = new List<SimpleMatchThreePickItem>();

        SpinOptions options = new SpinOptions();
        // The whole outcome is decided here. Clicks only reveal it in queue order.
        Spin spin = PickFeature.Spin(betAmount, user);

        Winnings = spin.Result.WinningResources;
        Picks = spin.Result.TotalPicks;
        WinningAsset = spin.Result.WinningAssetName;


        // Credit resources are summed. Any other resource is stored as WinningResource, and the
        // last one wins.
        foreach (Resource item in Winnings)
        {
            if (item.Name == "Credits")
            {
                TotalWinnings += item.Count;
            }
            else
            {
                                WinningResource = item;
            }

        }

        // CleanUp destroys the items but keeps the array. Destroyed Unity objects compare equal to
        // null, so the next spin spawns fresh items.
        if (PickableItems[0] == null)
            SetPickables();

        foreach (var item in PickableItems)
        {
            item.OnClickUIItem += OnItemSelected;
        }
    }

    void OnItemSelected(tk2dUIItem item)
    {
        var pickItem = item as SimpleMatchThreePickItem;

        // The pick is taken from the front of the queue, not from the clicked item.
        var pick = Picks.Dequeue();
        pickItem.Select(pick.Asset);
        var Meter = EventMeters.Where(s => s.assetName == pick.Asset).FirstOrDefault();
        Meter.FillNext();

        

        // The handler removes itself so the same item cannot be picked twice.
        item.OnClickUIItem -= OnItemSelected;

        if (pick.Asset == WinningAsset)
            MatchingItems.Add(pickItem);

        if (Picks.Count == 0)
        {
            foreach (var match in MatchingItems)
            {
                match.Match();
            }

            // Started on UnityRunner because ExitBonusRound deactivates this GameObject, and that
            // would stop a coroutine this object owns.
            UnityRunner.Instance.StartCoroutine(OnExitBonusRound());
        }
    }

    public IEnumerator OnExitBonusRound()
    {
        // The multiplier logged is winnings divided by bet. For example, 3000 won on a bet of 300
        // logs 10.
        StatsManager.Instance.LogEvent("MatchXBasicBonusEnd", new Dictionary<string, object> { { "CreditMultiplier", TotalWinnings / BetAmount } });
        RollupObject.gameObject.SetActive(true);
        RollupTitleSprite.SetSprite(WinningAsset + "_Logo");
        // A 3s rollup followed by a 4s wait, so credits refresh about a second after the rollup
        // ends.
        RollupObject.Increment(TotalWinnings, false, 3f);
        yield return new WaitForSeconds(4f);
        Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, true);
        ExitBonusRound();
    }

    void ExitBonusRound()
    {        
        Root.EnableDisableUIButtons(true);

        gameObject.SetActive(false);

        Root.MainMachineView.OnIdle();

        if (OnEnd != null)
        {
            // OnEnd always receives 0 here, not TotalWinnings.
            OnEnd(0);
        }

        CleanUp();
    }

    void CleanUp()
    {
        foreach (var item in PickableItems)
        {
            Destroy(item.gameObject);
        }
    }
}
