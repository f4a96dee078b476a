/*
 * Runs a Money Bags bonus round. It labels a fixed set of bags with bet-scaled values, then plays
 * a flickering light show that settles on two or three bags whose values add up to the current
 * prize. The player can take the shown offer or retry while tries remain. Start builds the config,
 * machine and state machine from the config asset and precomputes the lookups the light show
 * needs. The public methods SetOfferInfo, SetCurrentOffer, UpdateTries and CompleteBonus set the
 * round's state, and the view reports phase changes and player choices through OnBegin,
 * OnTakeDeal, OnPassDeal and OnComplete.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Engine;

/// <summary>
/// View for a Money Bags bonus.
/// </summary>
public class MoneyBagsBonusView : BonusView, IMoneyBagsBonusView
{

    #region types

    /// <summary>
    /// Pairs a bag sprite with its glow sprite so both can be reordered together in bagsShuffled
    /// and lit or dimmed as one.
    /// </summary>
    public class BagGlowPair
    {
        public tk2dSprite Bag;
        public tk2dSprite Glow;

    }

    #endregion

    #region fields/properties

    public tk2dTextMesh OfferText;
    public tk2dTextMesh RemainingText;
    public tk2dTextMesh WinningsText;

    /// <summary>
    /// Multiplier applied to each configured bag value when SetOfferInfo writes the bag labels; it
    /// is read here but set from outside.
    /// </summary>
    public int Bet;
    
    public tk2dSprite OfferSprite;

    public tk2dSprite Dimmer;

    /// <summary>
    /// Bag sprites in the same order as Config.BagValues, since SetOfferInfo and the final lighting
    /// step index both by the same position. GlowsOrdered must be at least as long, because Start
    /// pairs them by index.
    /// </summary>
    public List<tk2dSprite> BagsOrdered = new List<tk2dSprite>();

    public UnityEngine.GameObject WinDialog;

    public List<tk2dSprite> GlowsOrdered = new List<tk2dSprite>();

    public tk2dUIItem TakeButton;

    public tk2dUIItem RetryButton;

    public tk2dSprite TakeButtonSprite;

    public tk2dSprite RetryButtonSprite;

    public tk2dSlicedSprite TakeButtonSlicedSprite;

    public tk2dSlicedSprite RetryButtonSlicedSprite;

    public ParticleSystem TakeParticle;
    public ParticleSystem RetryParticle;

    public GameObject ResultPrefab;

    /// <summary>
    /// Bag and glow pairs in a working order that the flicker animation reshuffles every frame;
    /// only the first three entries are ever lit, so only those need dimming between frames.
    /// </summary>
    private List<BagGlowPair> bagsShuffled = new List<BagGlowPair>();
    /// <summary>
    /// Maps every sum of two or three bag values taken at distinct positions to the value strings
    /// that produce it; with values 1, 2, 2 the key 3 holds "1 2" twice, 4 holds "2 2" and 5 holds
    /// "1 2 2".
    /// </summary>
    private Dictionary<int, List<string>> lightCombos = new Dictionary<int, List<string>>();
    /// <summary>
    /// Maps each bag value to the positions in Config.BagValues that hold it, so values parsed from
    /// lightCombos can be turned back into sprites.
    /// </summary>
    private Dictionary<int, List<int>> bagIndex = new Dictionary<int, List<int>>();
    private MoneyBagsConfig Config;
    private MoneyBagsBonusMachine Machine;
    private Vector3 BonusPosition;
    /// <summary>
    /// True only while the take and retry buttons are live; every button handler checks it first,
    /// and it is set true only at the end of an offer animation.
    /// </summary>
    private bool ButtonsPressable;
    /// <summary>
    /// Tries left as last passed to UpdateTries; decides whether the retry button is shown.
    /// </summary>
    private int Tries;
    public event Action OnTakeDeal;
    public event Action OnPassDeal;
    public event Action OnBegin;
    public event Action OnComplete;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Initialize
    /// </summary>
    private void Start()
    {
        // ConfigAsset comes from the base view; its bytes are wrapped in a stream for the config
        // parser, and the machine and state machine are built only after the config exists.
        TextAsset data = ConfigAsset;
        Stream ms = new MemoryStream(data.bytes);
        Config = new MoneyBagsConfig(ms);
        Machine = new MoneyBagsBonusMachine(Config);

        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

        TakeButton.OnClick += TakeButton_OnClick;
        TakeButton.OnDown += TakeButton_OnDown;
        TakeButton.OnUp += TakeButton_OnUp;

        RetryButton.OnClick += RetryButton_OnClick;
        RetryButton.OnDown += RetryButton_OnDown;
        RetryButton.OnUp += RetryButton_OnUp;

        // Reset snaps the view to this point 2500 units below its scene position and tweens it
        // back up, so the bonus slides in from below.
        Vector3 startPos = gameObject.transform.localPosition;
        BonusPosition = new Vector3(startPos.x, startPos.y - 2500f, startPos.z);
        for (int i = 0; i < BagsOrdered.Count; i++)
             bagsShuffled.Add(new BagGlowPair()
             {
                 Bag = BagsOrdered[i],
                 Glow = GlowsOrdered[i]
             });

        // Groups positions by value; a value configured twice gets two positions here, which the
        // final lighting step relies on when a combination repeats a value.
        List<int> tmplist;
        for (int i = 0; i < Config.BagValues.Count; i++)
        {
            int temp = Config.BagValues[i];
            if (bagIndex.ContainsKey(temp))
                bagIndex[temp].Add(i);
            else
            {
                tmplist = new List<int>();
                tmplist.Add(i);
                bagIndex.Add(temp, tmplist);
            }
        }

        List<string> tmp;
        // Collects every unordered pair i<j; the strings hold values, not positions, so duplicate
        // values give duplicate strings under one key.
        for (int i = 0; i < Config.BagValues.Count - 1; i++)
        {
            for (int j = i + 1; j < Config.BagValues.Count; j++)
            {
                int temp = Config.BagValues[i] + Config.BagValues[j];
                if (lightCombos.ContainsKey(temp))
                {
                    lightCombos[temp].Add(Config.BagValues[i].ToString() + " " + Config.BagValues[j].ToString());
                }
                else
                {
                    tmp = new List<string>();
                    tmp.Add(Config.BagValues[i].ToString() + " " + Config.BagValues[j].ToString());
                    lightCombos[temp] = tmp;
                }
            }
        }

        // Adds every unordered triple i<j<k in the same way, letting a prize be shown with three
        // lit bags; pairs and triples can share a key.
        for (int i = 0; i < Config.BagValues.Count - 2; i++)
        {
            for (int j = i + 1; j < Config.BagValues.Count - 1; j++)
            {
                for (int k = j + 1; k < Config.BagValues.Count; k++)
                {
                    int temp = Config.BagValues[i] + Config.BagValues[j] + Config.BagValues[k];
                    if (lightCombos.ContainsKey(temp))
                        lightCombos[temp].Add(Config.BagValues[i].ToString() + " " + Config.BagValues[j].ToString() + " " + Config.BagValues[k].ToString());
                    else
                    {
                        tmp = new List<string>();
                        tmp.Add(Config.BagValues[i].ToString() + " " + Config.BagValues[j].ToString() + " " + Config.BagValues[k].ToString());
                        lightCombos[temp] = tmp;
                    }
                }
            }
        }
    }

    #endregion
    #region control

    /// <summary>
    /// Begin the bonus game
    /// </summary>
    private void Begin()
    {
        if (OnBegin != null)
        {
            OnBegin.Invoke();
        }
    }

    private void RetryButton_OnClick()
    {
        // The pass choice is reported only while the buttons are live and at least one listener is
        // attached.
        if (ButtonsPressable && OnPassDeal != null)
        {
            OnPassDeal.Invoke();
        }
    }

    private void RetryButton_OnDown()
    {
        // The pressed frame is shown only while pressable, so a disabled button never looks
        // pressed.
        if (ButtonsPressable)
        {
            RetryButtonSprite.spriteId = RetryButtonSprite.GetSpriteIdByName("button_tryagain_down");
        }
    }

    private void RetryButton_OnUp()
    {
        if (ButtonsPressable)
        {
            RetryButtonSprite.spriteId = RetryButtonSprite.GetSpriteIdByName("button_tryagain_up");
        }
    }

    private void TakeButton_OnClick()
    {
        if (ButtonsPressable && OnTakeDeal != null)
        {
            OnTakeDeal.Invoke();
        }
    }

    private void TakeButton_OnDown()
    {
        if (ButtonsPressable)
        {
            TakeButtonSprite.spriteId = TakeButtonSprite.GetSpriteIdByName("button_takeoffer_down");
        }
    }

    private void TakeButton_OnUp()
    {
        if (ButtonsPressable)
        {
            TakeButtonSprite.spriteId = TakeButtonSprite.GetSpriteIdByName("button_takeoffer_up");
        }
    }

    /// <summary>
    /// Writes each bag's label as its configured value times Bet, then schedules OnBegin one second
    /// later, disables the buttons with retry visible, and resets the scene.
    /// </summary>
    public void SetOfferInfo(int tries)
    {
        for (int i = 0; i < BagsOrdered.Count; i++)
        {
            int toset = Config.BagValues[i] * Bet;
            // Large amounts are shortened by integer division: 25,000,000 becomes 25 and shows
            // with "M", and 12,500,000 becomes 12, dropping the remainder.
            if (toset >= 10000000)
            {
                toset /= 1000000;
                BagsOrdered[i].gameObject.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(toset,
                                                                                                 false,
                                                                                                 false,
                                                                                                 Util.DecimalFormat.NoDecimals) + "M";
            }
            else
            {
                BagsOrdered[i].gameObject.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(toset,
                                                                                                 false,
                                                                                                 false,
                                                                                                 Util.DecimalFormat.NoDecimals);
            }
            BagsOrdered[i].gameObject.GetComponentInChildren<tk2dTextMesh>().Commit();
        }
        // Begin is called by name after one second, the same length as the slide-in tween Reset
        // starts just after.
        Invoke("Begin", 1f);
        ToggleButtons(false, true);
        Reset();
    }

    /// <summary>
    /// Set the state of the next offer.
    /// </summary>
    /// <param name="value">The offer value.</param>
    /// <param name="prize">The current prize amount.</param>
    /// <param name="tries">The current tries remaining.</param>

    public void SetCurrentOffer(double value, int prize, int tries)
    {
        // Tries is stored before the animation starts so its Tries > 0 checks show or hide retry
        // using the new count.
        UpdateTries(tries);
        //set offer display and value appropriately
        StartCoroutine(AnimateNewOffer(value, prize));
    }
    /// <summary>
    /// Switches input, particles and tint together: active makes both buttons white, live and
    /// emitting, inactive grays them, stops the particles and clears the offer text. retryActive
    /// only decides whether the retry button is visible at all.
    /// </summary>
    private void ToggleButtons(bool active, bool retryActive)
    {
        if (active)
        {
            ButtonsPressable = true;
            TakeParticle.Play();
            RetryParticle.Play();
            // Only one sprite style is tinted: plain sprites if the take button has one, otherwise
            // sliced sprites; the retry button is expected to use the same style.
            if (TakeButtonSprite != null)
            {
                TakeButtonSprite.color = Color.white;
                RetryButtonSprite.color = Color.white;
            }
            else if (TakeButtonSlicedSprite != null)
            {
                TakeButtonSlicedSprite.color = Color.white;
                RetryButtonSlicedSprite.color = Color.white;
            }
            RetryButton.enabled = true;
            TakeButton.enabled = true;
        }
        else
        {
            ButtonsPressable = false;
            TakeParticle.Stop();
            RetryParticle.Stop();
            OfferText.text = String.Empty;
            if (TakeButtonSprite != null)
            {
                TakeButtonSprite.color = Color.gray;
                RetryButtonSprite.color = Color.gray;
            }
            else if (TakeButtonSlicedSprite != null)
            {
                TakeButtonSlicedSprite.color = Color.gray;
                RetryButtonSlicedSprite.color = Color.gray;
            }
            RetryButton.enabled = false;
            TakeButton.enabled = false;
        }
        if (retryActive)
            RetryButton.gameObject.SetActive(true);
        else
            RetryButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// Set the state of the next offer
    /// </summary>
    /// <param name="value">The offer value.</param>
    /// <param name="prize">The current prize amount.</param>
    public IEnumerator AnimateNewOffer(double value, int prize)
    {
        // Buttons stay disabled for the whole animation, so take or retry cannot fire until the
        // final offer is lit.
        ToggleButtons(false, Tries > 0);
        System.Random rnd = new System.Random();
        foreach (BagGlowPair bgp in bagsShuffled)
        {
            bgp.Bag.color = new Color(0.3f, 0.3f, 0.3f);
            bgp.Glow.color = new Color(1f, 1f, 1f, 0f);
        }

        // Flickers for 17 frames, each dimming the previous lit bags, reshuffling and lighting two
        // or three. Delays are 0.2 s for frames 0 to 7, 0.25 s for 8 to 10, then 0.25 s rising by
        // 0.15 s to 1.0 s for 11 to 16, about 6.1 s in all, so the flicker slows before the
        // result.
        for (int cnt = 0; cnt < 17; cnt++)
        {

            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditRollSingle") as AudioClip);

            // At most three pairs are lit per frame and they sit at the front of the list, so
            // dimming the first three clears them before the reorder.
            for (int i = 0; i < 3; i++)
            {
                bagsShuffled[i].Bag.color = new Color(0.3f, 0.3f, 0.3f);
                bagsShuffled[i].Glow.color = new Color(1f, 1f, 1f, 0f);
            }
            // Next(0, 2) yields 0 or 1, so each frame lights two or three bags.
            int numBags = rnd.Next(0, 2);
            bagsShuffled.Shuffle();
            for (int i = 0; i < 2 + numBags; i++)
            {
                bagsShuffled[i].Bag.color = Color.white;
                bagsShuffled[i].Glow.color = Color.white;
            }
            if (cnt < 8)
                yield return new WaitForSeconds(0.2f);
            else if (cnt < 11)
                yield return new WaitForSeconds(0.25f);
            else
                yield return new WaitForSeconds(0.25f + 0.15f * (cnt - 11));
        }
        for (int i = 0; i < 3; i++)
        {
            bagsShuffled[i].Bag.color = new Color(0.3f, 0.3f, 0.3f);
            bagsShuffled[i].Glow.color = new Color(1f, 1f, 1f, 0f);
        }


        // The prize must be a key in lightCombos, a sum of two or three bag values; a missing key
        // throws from the dictionary indexer. One matching combination is chosen by reordering its
        // list and taking the first entry.
        List<string> lightOptions = lightCombos[prize];
        lightOptions.Shuffle();
        int prev = -1;
        List<int> bags = lightOptions[0].Split(' ').Select(s => Int32.Parse(s)).ToList();
        // Sorting puts equal values next to each other, so prev can detect a value used twice in
        // one combination.
        bags.Sort();

        foreach (int i in bags)
        {
            // A repeated value lights both of its first two positions, so "2 2" lights both bags
            // worth 2.
            if (i == prev)
            {
                BagsOrdered[bagIndex[i][0]].color = Color.white;
                BagsOrdered[bagIndex[i][1]].color = Color.white;
                GlowsOrdered[bagIndex[i][0]].color = Color.white;
                GlowsOrdered[bagIndex[i][1]].color = Color.white;
            }
            else
            {
                // A single use of a value held by more than one bag picks one of its first two
                // positions at random.
                int tmpmult = rnd.Next(0, 2);
                if (bagIndex[i].Count > 1)
                {
                    BagsOrdered[bagIndex[i][tmpmult]].color = Color.white;
                    GlowsOrdered[bagIndex[i][tmpmult]].color = Color.white;
                }
                else
                {
                    BagsOrdered[bagIndex[i][0]].color = Color.white;
                    GlowsOrdered[bagIndex[i][0]].color = Color.white;
                }
            }
            prev = i;
        }
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardAppear") as AudioClip);
        yield return new WaitForSeconds(0.25f);
        // Buttons go live 0.25 s after the result sound, retry only if tries remain, and the offer
        // amount is written last because the earlier disable cleared the text.
        ToggleButtons(true, Tries > 0);
        OfferText.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.NoDecimals);
        OfferText.Commit();

    }

    public void UpdateTries(int tries)
    {
        // Stores the count used by the retry checks and shows it on the remaining-tries label.
        Tries = tries;
        RemainingText.text = tries.ToString();
        RemainingText.Commit();
    }

    public void CompleteBonus(double amount)
    {
        StartCoroutine(CompletionAnimation(amount));
    }

    public IEnumerator CompletionAnimation(double amount)
    {
        // Logs completion with the tries left, then ducks background audio for 5 s plus the value
        // returned by playing the summary sound.
        StatsManager.Instance.LogEvent("Bonus_" + Config.Name + "_DND_Complete",
                                        new Dictionary<string, object>() { { "TriesRemaining", Tries.ToString() } });
        GameLogic.DuckBGAudio(5f + SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardSummaryDialog") as AudioClip));
        WinDialog.gameObject.SetActive(true);
        WinningsText.text = Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals);
        WinningsText.Commit();
        // Moves the dialog 300 units forward on z over 1 s; Reset takes the same 300 back, so the
        // two offsets must match.
        HOTween.To(WinDialog.transform, 1f, new TweenParms().Prop("localPosition", WinDialog.transform.localPosition + new Vector3(0f, 0f, 300f)));
        ToggleButtons(false, Tries > 0);
        // OnComplete fires 4 s after the dialog appears, with the buttons already disabled.
        yield return new WaitForSeconds(4f);
        RaiseComplete();
    }

    private void RaiseComplete()
    {
        if (OnComplete != null)
            OnComplete.Invoke();
    }

    /// <summary>
    /// Restores full brightness on all bags and glows, hides the win dialog, refills tries from
    /// NumPicks and disables the buttons with retry visible. It then slides the view up 2500 units
    /// from BonusPosition over 1 s while the dimmer fades from clear to opaque black.
    /// </summary>
    public void Reset()
    {
        foreach (tk2dSprite bag in BagsOrdered)
        {
            bag.color = Color.white;
        }

        foreach (tk2dSprite glow in GlowsOrdered)
        {
            glow.color = Color.white;
        }
        // The -300 offset is applied only while the dialog is active, that is after
        // CompletionAnimation added +300, so repeated resets do not drift it.
        if (WinDialog.gameObject.activeSelf)
        {
            WinDialog.gameObject.SetActive(false);
            WinDialog.transform.localPosition = WinDialog.transform.localPosition + new Vector3(0f, 0f, -300f);
        }
        UpdateTries(Machine.Config.NumPicks);
        ToggleButtons(false, true);
        gameObject.transform.localPosition = BonusPosition;
        Dimmer.color = new Color(0f, 0f, 0f, 0f);
        HOTween.To(gameObject.transform, 1f, new TweenParms().Prop("localPosition", gameObject.transform.localPosition + new Vector3(0f, 2500f, 0f)));
        HOTween.To(Dimmer, 1f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f)));
    }
    #endregion
}
