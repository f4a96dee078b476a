/*
 * Overlays watermark graphics on reel symbols and pays a multiple of the bet when a win is drawn.
 * The constructor loads the prefabs, reads the watermark offset and sums the Results weights.
 * StartBonusFeature hooks the reel events. Each spin, PrespinBonusFeature draws the outcome: a
 * weighted win when the spin result has active features won, otherwise a possible tease. It then
 * picks distinct cells and maps them to reel and strip positions. Spinning symbols get random
 * watermarks until PrestopBonusFeature, after which only the drawn positions do. PlayBonusFeature
 * or LoseBonusFeature then replaces those watermarks with win or lose animations.
 */
using Engine;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class WatermarkBonusFeatureModifier : BaseBonusFeatureModifier
{
    public const string ConfigKey = "Watermark";

    public Engine.MatchXPickFeature PickFeature { get; protected set; }

    public int MatchesRequired { get { return PickFeature.Config.RewardRequiredPicks; } }

    public string CollectionName { get; set; }

    public GameObject Watermark { get; set; }

    public GameObject WatermarkWinAnim { get; set; }

    public GameObject WatermarkLoseAnim { get; set; }

    public Dictionary<string, GameObject> WatermarkWinCelebration { get; set; }

    public float WatermarkX { get; set; }

    public float WatermarkY { get; set; }

    public double WatermarkPercent { get; set; }

    public double TeaseRate { get; set; }

    public List<object> Results { get; set; }

    private SimpleMachineView View;
    private bool Hit;
    private bool Tease;
    private int TotalWeight;
    private int Matches;
    private int Multiplier;
    private int Direction;
    private int VisibleSymbolCount;
    private int ReelCount;
    /// <summary>
    /// Starts high and is lowered to the smallest Matches value in Results; if Results is empty it
    /// stays at 99999.
    /// </summary>
    private int LowestMatchCount = 99999;
    private int MatchCounter;
    private string Assets;
    /// <summary>
    /// Chooses between random decoy watermarks while spinning and the drawn final watermarks once
    /// stopping begins.
    /// </summary>
    private bool SpinningReel = true;
    /// <summary>
    /// Each entry holds a reel index in x and an index into that reel's ReelSymbols strip in y, not
    /// a visible row.
    /// </summary>
    private List<Vector2> FinalWatermarks = new List<Vector2>();

    public WatermarkBonusFeatureModifier(List<object> machines, List<object> subMachines, List<object> offset, string featureName, List<object> sfx, double dropRate, double hitRate, double teaseRate, double watermarkPercent, string collectionName, List<object> results) : base(machines, featureName, dropRate, hitRate)
    {
        WinAnimationTime = 4f;
        LoseAnimationTime = 1f;

        Watermark = Resources.Load<GameObject>("BonusFeatureEvents/Watermark/Watermark");
        WatermarkWinAnim = Resources.Load<GameObject>("BonusFeatureEvents/Watermark/WatermarkWinAnim");
        WatermarkLoseAnim = Resources.Load<GameObject>("BonusFeatureEvents/Watermark/WatermarkLoseAnim");
        WatermarkWinCelebration = new Dictionary<string, GameObject>();

        // The offset list needs at least two entries; they become the watermark's local x and y on
        // each symbol.
        WatermarkX = Convert.ToSingle(offset[0]);
        WatermarkY = Convert.ToSingle(offset[1]);
        WatermarkPercent = watermarkPercent;
        TeaseRate = teaseRate;
        Results = results;
        SetSubMachines(subMachines);

        // Each Results entry must be a dictionary with Weight, Matches and Asset; Multiplier is
        // read later when a win is drawn.
        foreach (Dictionary<string, object> d in Results)
        {
            TotalWeight += Convert.ToInt32(d["Weight"]);

            int matchTmp = Convert.ToInt32(d["Matches"]);
            string asset = d["Asset"] as string;

            if (matchTmp < LowestMatchCount)
            {
                LowestMatchCount = matchTmp;
            }
            // One celebration prefab is kept per Asset name; entries sharing an Asset reuse the
            // same key.
            WatermarkWinCelebration[asset] = Resources.Load<GameObject>("BonusFeatureEvents/Watermark/WatermarkWinCelebration_" + asset);
        }
    }

    public override string GetBonusType()
    {
        return ConfigKey;
    }

    public override void PlayBonusFeature(SimpleMachineView view, Engine.Spin spin)
    {
        double bonusWin = 0;

        // Multiplier stays 0 on a loss or tease, so credits are paid only for a drawn win; a
        // multiplier of 5 at a bet of 100 adds 500 credits.
        if (Multiplier > 0)
        {
            User user = UserManager.Instance.User;
            bonusWin = Multiplier * user.BetAmount;

            Resource creditsResource = new Resource()
            {
                Name = "Credits",
                Count = bonusWin
            };
            user.UpdateResource(creditsResource);
            UserManager.Instance.Save(true);

            view.Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits);

            // Inflow: Credits
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "watermark", bonusWin);
        }

        // animate the watermarks
        foreach (Vector2 w in FinalWatermarks)
        {
            // The symbol view is found by matching its WeightedSymbol; First throws if no view on
            // that reel currently shows it.
            WeightedSymbol wsymbol = view.Reels[(int)w.x].ReelSymbols[(int)w.y];
            SimpleSymbol symbolView = view.Reels[(int)w.x].GetSymbolViews().First(ss => ss.WeightedSymbol == wsymbol);

            if (symbolView.Watermark != null)
            {
                GameObject.Destroy(symbolView.Watermark);
                symbolView.Watermark = null;
            }
            GameObject WatermarkAnim = Util.InstantiateOnParent(WatermarkWinAnim, symbolView.gameObject.transform);
            WatermarkAnim.transform.localPosition = new Vector3(WatermarkX, WatermarkY, -1);
            WatermarkAnim.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            symbolView.Watermark = WatermarkAnim;
        }
        // Assets is the key drawn in PrespinBonusFeature, so this lookup depends on a win having
        // been drawn this spin.
        GameObject WatermarkCelebration = Util.InstantiateOnParent(WatermarkWinCelebration[Assets], view.gameObject.transform);
        WatermarkCelebration.transform.localPosition = new Vector3(0, 0, 0);
        WatermarkCelebration.transform.localScale = new Vector3(1, 1, 1); ;

        CreditAmountTarget targ = WatermarkCelebration.GetComponent<CreditAmountTarget>();
        // With WinAnimationTime at 4, the celebration counts the win up over 3 seconds.
        targ.Increment(bonusWin, false, WinAnimationTime - 1f);

    }

    public override void LoseBonusFeature(SimpleMachineView view, Engine.Spin spin)
    {
        // A tease leaves watermarks that get lose animations; with none, the lose wait drops to 0
        // so no delay follows.
        if (FinalWatermarks.Count > 0)
        {
            foreach (Vector2 w in FinalWatermarks)
            {
                WeightedSymbol wsymbol = view.Reels[(int)w.x].ReelSymbols[(int)w.y];
                SimpleSymbol symbolView = view.Reels[(int)w.x].GetSymbolViews().First(ss => ss.WeightedSymbol == wsymbol);

                if (symbolView.Watermark != null)
                {
                    GameObject.Destroy(symbolView.Watermark);
                    symbolView.Watermark = null;
                }
                GameObject WatermarkAnim = Util.InstantiateOnParent(WatermarkLoseAnim, symbolView.gameObject.transform);
                WatermarkAnim.transform.localPosition = new Vector3(WatermarkX, WatermarkY, -1);
                WatermarkAnim.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
                symbolView.Watermark = WatermarkAnim;
            }

            LoseAnimationTime = 1f;
        }
        else
        {
            LoseAnimationTime = 0f;
        }
    }

    public override void InitUI(SimpleMachineRoot root)
    {
        GameObject machineToLoad = Resources.Load("BonusFeatureEvents/Watermark/WatermarkBonusEventUI") as GameObject;

        GameObject go = Util.InstantiateOnParent(machineToLoad, root.UI.CurrentSlotMachineUI.BasicFeatureUILayer.transform);
        // The new UI replaces whatever BasicFeatureUI the slot UI held and is then filled from
        // Results.
        root.UI.CurrentSlotMachineUI.BasicFeatureUI  = go.GetComponent<BasicFeatureUI>();

        root.UI.CurrentSlotMachineUI.BasicFeatureUI.Init(Results);
    }

    public override void StartBonusFeature(SimpleMachineView view)
    {
        SpinningReel = true;
        foreach (SimpleReelView r in view.Reels)
        {
            // Symbols already visible get a watermark right away; later ones get one as the reels
            // rotate them in.
            r.OnSymbolRotation += AddWatermarkToSymbol;
            r.OnReelStopped += PlayWatermarkSound;
            foreach (SimpleSymbol s in r.GetSymbolViews())
            {
                AddWatermarkToSymbol(r, s);
            }
        }

        Direction = 1;
        if (view.SpinReelsSpeed < 0)
        {
            Direction = -1;
        }

        // The visible height is taken from the first reel, so the cell grid assumes every reel has
        // that height.
        VisibleSymbolCount = view.Reels[0].VisibleSymbolHeight;
        ReelCount = view.Reels.Count;

    }

    public override void PrespinBonusFeature(SimpleMachineView view, Engine.Spin spin)
    {
        // All per-spin state is reset here, so a result from the previous spin cannot carry over.
        SpinningReel = true;
        Hit = false;
        Tease = false;
        Matches = 0;
        Multiplier = 0;
        Assets = string.Empty;
        MatchCounter = 0;
        FinalWatermarks = new List<Vector2>();

        if (spin.Result.ActiveFeaturesWon.Count > 0)
        {
            Hit = true;

            // Weighted pick: with weights 70, 20 and 10 and a draw of 85, the first entry leaves
            // 15, which is below 20, so the second entry is chosen.
            int randWeight = UnityEngine.Random.Range(0, TotalWeight);
            foreach (Dictionary<string, object> d in Results)
            {
                int weight = Convert.ToInt32(d["Weight"]);
                if (randWeight < weight)
                {
                    Matches = Convert.ToInt32(d["Matches"]);
                    Multiplier = Convert.ToInt32(d["Multiplier"]);
                    Assets = d["Asset"] as string;
                    break;
                }
                else
                {
                    randWeight -= weight;
                }
            }
        }
        else
        {
            // Range over integers excludes 10001, so the draw is 0 to 1 in steps of 0.0001 and is
            // compared with TeaseRate.
            double rand = UnityEngine.Random.Range(0, 10001)/10000d;
            if (rand <= TeaseRate)
            {
                Tease = true;
            }
        }

        // determine which watermarks to put down
        List<int> watermarks = new List<int>();
        if (Hit)
        {
            for (int i = 0; i < Matches; i++)
            {
                // Cells are numbered 0 to ReelCount*VisibleSymbolCount-1; a taken cell moves the
                // pick forward, wrapping to 0. Matches must not exceed the cell count, because
                // otherwise no free cell remains and the search never ends.
                int rand = UnityEngine.Random.Range(0, ReelCount * VisibleSymbolCount);
                while (watermarks.Contains(rand))
                {
                    rand += 1;
                    if (rand >= (ReelCount * VisibleSymbolCount))
                    {
                        rand = 0;
                    }
                }
                watermarks.Add(rand);
            }
        }
        else if (Tease)
        {
            // The upper bound is exclusive, so a tease shows fewer watermarks than the smallest
            // win; with a lowest count of 3 it shows 1 or 2.
            int teaseMatches = UnityEngine.Random.Range(1, LowestMatchCount);

            for (int i = 0; i < teaseMatches; i++)
            {
                int rand = UnityEngine.Random.Range(0, ReelCount * VisibleSymbolCount);
                while (watermarks.Contains(rand))
                {
                    rand += 1;
                    if (rand >= (ReelCount * VisibleSymbolCount))
                    {
                        rand = 0;
                    }
                }
                watermarks.Add(rand);
            }
        }

        // track final watermarks
        foreach (int w in watermarks)
        {
            // Cells run reel by reel: with 3 visible rows, cell 7 is reel 2, row 1; a final
            // position of 10 on a 40-symbol strip gives strip index 11, wrapping modulo the strip
            // length.
            int reelIndex = Convert.ToInt32(Math.Floor((double)w / VisibleSymbolCount));
            int reelRow = w % VisibleSymbolCount;
            int pos = spin.Result.FinalPositions[reelIndex];

            SimpleReelView reelView = view.Reels[reelIndex];
            FinalWatermarks.Add(new Vector2(reelIndex, (pos + reelRow) % reelView.ReelSymbols.Count));
        }
    }

    public override void PrestopBonusFeature(SimpleMachineView view, Engine.Spin spin)
    {
        // From here on, symbols rotating into view show only the drawn final watermarks.
        SpinningReel = false;
    }

    public void AddWatermarkToSymbol(SimpleReelView reel, SimpleSymbol symbol)
    {
        int reelIndex = reel.ReelIndex;

        // Symbol views are reused as they rotate, so any old watermark is removed before deciding
        // afresh.
        if (symbol.Watermark != null)
        {
            GameObject.Destroy(symbol.Watermark);
            symbol.Watermark = null;
        }

        if (SpinningReel)
        {
            // Each rotated symbol independently gets a decoy watermark with probability about
            // WatermarkPercent.
            double percent = UnityEngine.Random.Range(0, 10001)/10000d;
            if (percent <= WatermarkPercent)
            {
                GameObject Watermark = Util.InstantiateOnParent(this.Watermark, symbol.gameObject.transform);
                Watermark.transform.localPosition = new Vector3(WatermarkX, WatermarkY, -1);
                Watermark.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
                symbol.Watermark = Watermark;
            }
        }
        else
        {
            foreach (Vector2 xy in FinalWatermarks)
            {
                // A symbol is matched by reel index and by the position of its WeightedSymbol in
                // the reel strip.
                if (reelIndex == xy.x && reel.ReelSymbols.IndexOf(symbol.WeightedSymbol) == xy.y)
                {
                    GameObject Watermark = Util.InstantiateOnParent(this.Watermark, symbol.gameObject.transform);
                    Watermark.transform.localPosition = new Vector3(WatermarkX, WatermarkY, -1);
                    Watermark.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
                    symbol.Watermark = Watermark;
                }
            }
        }
    }

    /// <summary>
    /// Each reel stop plays one clip per final watermark on that reel, numbered by a counter that
    /// runs across all reels in the spin. If clip N is missing, the counter drops back to N-1 and
    /// that clip is played instead, so with clips 1 to 3 a fourth watermark plays clip 3 again.
    /// </summary>
    public void PlayWatermarkSound(SimpleReelView reelView)
    {
        int reelIndex = reelView.ReelIndex;
        foreach (Vector2 xy in FinalWatermarks)
        {
            if (reelIndex == xy.x)
            {
                MatchCounter++;

                AudioClip SoundToPlay = Resources.Load<AudioClip>("BonusFeatureEvents/Watermark/WatermarkSounds/WatermarkProgressiveJackpot_hit_" + MatchCounter);
                if (SoundToPlay == null)
                {
                    MatchCounter--;
                    SoundToPlay = Resources.Load<AudioClip>("BonusFeatureEvents/Watermark/WatermarkSounds/WatermarkProgressiveJackpot_hit_" + MatchCounter);
                }

                if (SoundToPlay != null)
                {
                    SlotsAudioManager.Instance.Play(SoundToPlay, 1f, 0f, SoundToPlay.length);
                }
            }
        }
    }

}
