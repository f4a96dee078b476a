/*
 * Builds and runs the lobby's auto-scrolling banner carousel on a tk2d scroll area. Start may
 * first build a banner for a remembered machine from a static record. Populate, run as a
 * coroutine, instantiates a banner for each qualifying item and hands off to StartCarousel, which
 * orders the cards, lays them out and starts the endless UpdateCarousel timer. Each advance goes
 * through TryAdvancePage, which tweens the content container one page; LoopCarousel then rotates
 * the Cards list so the shown card is back at index 0. Cards, IsScrolling and LastAdvanced are
 * shared by these steps and by the click handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LobbyCarousel : MonoBehaviour
{
    [Serializable]
    public class CarouselPrefabMap
    {
        public CarouselType CarouselType;
        public GameObject Prefab;
    }


    public tk2dUIScrollableArea ScrollArea;
    public tk2dUIItem ClickableArea;
    public GameObject InitialBanner;
    /// <summary>
    /// Distance between card slots: StartCarousel places cards at Spacing * index and LoopCarousel
    /// shifts by it, so it must equal the scroll area's PageSize for pages to line up with cards.
    /// </summary>
    public float Spacing = 18f;
    public Action<CrossPromotion> OnCrossPromoClick { get; set; }

    /// <summary>
    /// Serializable record of a machine banner: its names, the prefab name under CarouselPrefabs,
    /// an Image string and the texture that Start turns into a sprite.
    /// </summary>
    [Serializable]
    public class LobbyCarouselBannerDataObj
    {
        public string Name;
        public string Image;
        public string Prefab;
        public string FriendlyName;
        public Texture2D ImageData;
    }

    /// <summary>
    /// Static, so it outlives any single carousel; when it is set with image data, Start puts that
    /// machine's banner first.
    /// </summary>
    private static LobbyCarouselBannerDataObj s_lastMachineInCarousel;
    private GameObject m_initialMachineBanner;

    /// <summary>
    /// Used both as the wait between timer wake-ups and as the minimum time since the last advance
    /// before UpdateCarousel moves on.
    /// </summary>
    private static TimeSpan DisplayDuration = TimeSpan.FromSeconds(12);
    private bool IsScrolling { get; set; }
    private List<GameObject> Cards { get; set; }
    private CarouselCrossPromoLogic CrossPromoCard { get; set; }
    private DateTime LastAdvanced { get; set; }
    private IEnumerator CarouselCoroutine { get; set; }

    private void Start()
    {
        // A tap on the clickable area acts on whichever card sits on the current page.
        ClickableArea.OnClick += ClickCurrentCarouselItem;

        if (s_lastMachineInCarousel != null 
            && s_lastMachineInCarousel.ImageData != null 
            && ScrollArea != null 
            && ScrollArea.contentContainer != null)
        {
            //Make sure this machine is still in game (for instance, you played 100 games on host or imported, then with a
            //link to a different host, this machine doesn't exist, so no carousel banner)
            List<LobbyCard> cards = Util.FindAllLobbyCards();

            bool found = false;
            foreach (LobbyCard card in cards)
            {
                if (card.MachineName == s_lastMachineInCarousel.Name)
                {
                    found = true;
                }
            }

            if(!found)
            {
                return;
            }

            float defaultSpacing = Spacing;

            GameObject bannerPrefab = Resources.Load<GameObject>("CarouselPrefabs/" + s_lastMachineInCarousel.Prefab);
            if (bannerPrefab == null)
            {
                return;
            }
            GameObject newBanner = Util.InstantiateOnParent(bannerPrefab, ScrollArea.contentContainer.transform);   // Add card to the carousel
            if (newBanner == null)
            {
                return;
            }

            newBanner.transform.localPosition = new Vector3(0, 0, 0);

            CarouselLogic newLogic = newBanner.GetComponent<CarouselLogic>();
            if (newLogic != null)
            {
                newLogic.StatsSource = s_lastMachineInCarousel.Prefab;
            }
            MachineCarouselLogic machineLogic= newBanner.GetComponent<MachineCarouselLogic>();
            if (machineLogic == null)
            {
                return;
            }
            machineLogic.machineName = s_lastMachineInCarousel.Name;
            machineLogic.friendlyName = s_lastMachineInCarousel.FriendlyName;

            tk2dSprite spriteComponent = newBanner.GetComponentInChildren<tk2dSprite>();
            if (spriteComponent == null || s_lastMachineInCarousel.ImageData == null)
            {
                return;
            }

            // Builds a one-sprite collection named "Image" from the whole texture at 32 pixels per
            // meter, anchored at its centre; for example, a 256x128 texture gives a 256x128 rect
            // with anchor (128, 64).
            tk2dSpriteCollectionData spriteCollectionData = tk2dSpriteCollectionData.CreateFromTexture(s_lastMachineInCarousel.ImageData,
            tk2dSpriteCollectionSize.PixelsPerMeter(32), new string[] { "Image" },
                new Rect[] {
                        new Rect(0, 0, s_lastMachineInCarousel.ImageData.width, s_lastMachineInCarousel.ImageData.height)
                },
                new Vector2[] {
                        new Vector2(s_lastMachineInCarousel.ImageData.width / 2f,  s_lastMachineInCarousel.ImageData.height/ 2f)
                });
            spriteComponent.SetSprite(spriteCollectionData, "Image");

            // This is set only after every earlier step succeeded, and StartCarousel relies on it
            // to put the machine banner first.
            m_initialMachineBanner = newBanner;

            if (InitialBanner == null)
            {
                return;
            }

            // The default banner moves to the second slot, x = Spacing, and its BoxCollider, if it
            // has one, is turned off.
            InitialBanner.transform.localPosition = new Vector3(defaultSpacing, 0, 0);
            BoxCollider lastBannerCollider = InitialBanner.GetComponent<BoxCollider>();
            if (lastBannerCollider != null)
            {
                lastBannerCollider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Coroutine that rebuilds Cards from the items and skips any item whose conditions fail or
    /// whose prefab can't be loaded. It then continues into StartCarousel, which never finishes.
    /// Every item needs a non-null Conditions list and Data dictionary.
    /// </summary>
    public IEnumerator Populate(List<LobbyCarouselItem> carouselItems)
    {
        Cards = new List<GameObject>();

        foreach (LobbyCarouselItem carouselItem in carouselItems)
        {
            // Check conditions
            bool passes_conditions = true;
            // An item is shown only when every condition is valid; the first invalid condition
            // stops the check.
            foreach (Condition condition in carouselItem.Conditions)
            {
                if (!condition.IsValid())
                {
                    passes_conditions = false;
                    break;
                }
            }

            if (!passes_conditions)
            {
                continue;
            }

            GameObject carouselPrefab = Resources.Load<GameObject>("CarouselPrefabs/" + carouselItem.CarouselPrefab);

            if (carouselPrefab == null)
            {
                continue;
            }

            GameObject newBanner = Util.InstantiateOnParent(carouselPrefab, ScrollArea.contentContainer.transform);   // Add card to the carousel

            // Temporary; StartCarousel overwrites every position with Spacing * index whenever
            // there are cards.
            newBanner.transform.localPosition = new Vector3(18f * (Cards.Count), 0, 0);

            CarouselLogic logic = newBanner.GetComponent<CarouselLogic>();
            if (logic != null)
            {
                logic.StatsSource = carouselItem.CarouselPrefab;
                logic.StatsCategory = carouselItem.CarouselType.ToString();
                if (carouselItem.Data.ContainsKey("Position"))
                {
                    // Position must be a string holding an integer; int.Parse throws on anything
                    // else, which ends this coroutine.
                    logic.StatsPosition = int.Parse(carouselItem.Data["Position"] as string);
                }
            }

            if (carouselItem.CarouselType.ToString() == "Machine")
            {
                var machineLogic = newBanner.GetComponent<MachineCarouselLogic>();
                if (machineLogic != null)
                {
					// A missing Name gives an empty machine name, and a missing FriendlyName falls
					// back to the machine name.
					machineLogic.machineName = carouselItem.Data.ContainsKey("Name") ? carouselItem.Data["Name"] as String : string.Empty;
					machineLogic.friendlyName = carouselItem.Data.ContainsKey("FriendlyName") ? carouselItem.Data["FriendlyName"] as String : machineLogic.machineName;
                }
            }

            Cards.Add(newBanner);
        }

        yield return StartCarousel();
    }

    /// <summary>
    /// Cycle through the carousel cards of the lobby, shuffling them once before cycling starts.
    /// It is expected that the caller will call this function to start cycling through from the beginning once
    /// data is ready.
    /// </summary>
    /// <returns>The coroutine enumerator.</returns>
    private IEnumerator StartCarousel()
    {
        // The list is shuffled first, and then InitialBanner and the machine banner are each
        // inserted at index 0. The final order is machine banner, initial banner, then the
        // shuffled cards.
        if (Cards.Count > 0 || m_initialMachineBanner != null)
        {
            Cards.Shuffle();
            if (InitialBanner != null)
            {
                Cards.Insert(0, InitialBanner);
                InitialBanner.transform.parent = ScrollArea.contentContainer.transform;
            }

            if (m_initialMachineBanner)
            {
                foreach (GameObject card in Cards)
                {
                    MachineCarouselLogic machineLogic = card.GetComponent<MachineCarouselLogic>();
                    if (machineLogic != null && 
                        machineLogic.machineName == s_lastMachineInCarousel.Name)
                    {
                        // Drops the regular copy of the remembered machine so it appears only
                        // once. The break is required because removing from Cards while its
                        // foreach continues would throw.
                        Cards.Remove(card);
                        Destroy(card);
                        break;
                    }
                }

                Cards.Insert(0, m_initialMachineBanner);
            }

            // Space the rest of the cards out on the carousel
            for (int i = 0; i < Cards.Count; i++)
            {
                // Example: with Spacing 18 and four cards, the x positions are 0, 18, 36 and 54,
                // and ContentLength becomes 72.
                Cards[i].transform.localPosition = new Vector3(Spacing * i, 0, 0);
            }

            ScrollArea.ContentLength = Cards.Count * Spacing;

            yield return new WaitForSeconds((float)DisplayDuration.TotalSeconds);
            TryAdvancePage(1);
        }
        else if (InitialBanner != null)
        {
            Cards.Add(InitialBanner);
            InitialBanner.transform.parent = ScrollArea.contentContainer.transform;
        }

        yield return UpdateCarousel();
    }

    private IEnumerator UpdateCarousel()
    {
        // Never ends: it wakes every DisplayDuration and advances only if nothing has advanced
        // within that time. WaitForSeconds counts scaled game time while the check uses
        // DateTime.Now, so the two clocks can drift apart.
        while (true)
        {
            yield return new WaitForSeconds((float)DisplayDuration.TotalSeconds);

            if (DateTime.Now - LastAdvanced >= DisplayDuration)
            {
                TryAdvancePage(1);
            }
        }
    }


    /// <summary>
    /// Attempt to advance the carousel to the next (or previous) page
    /// </summary>
    /// <param name="direction">Number of pages to move; negative moves the carousel back</param>
    private void TryAdvancePage(int direction)
    {
        // Ignored while a tween is running; LoopCarousel clears IsScrolling when the tween
        // completes.
        if (IsScrolling)
        {
            return;
        }

        if (Cards == null || Cards.Count == 0 || ScrollArea == null)
        {
            return;
        }

        Transform contentContainer = ScrollArea.contentContainer.transform;

        // The page is the container's negated x offset divided by PageSize and rounded; for
        // example, x = -18 with PageSize 18 gives page 1. Because LoopCarousel rotates the cards
        // back, this is normally 0.
        int currentPage = (int)Mathf.Round(-contentContainer.localPosition.x / ScrollArea.PageSize);
        int newPage = currentPage + direction;

        // Wraps in both directions: moving past the last card returns to 0, and moving before the
        // first goes to the last.
        if (newPage >= Cards.Count)
        {
            newPage = 0;
        }

        if (newPage < 0)
        {
            newPage = Cards.Count - 1;
        }

        LastAdvanced = DateTime.Now;
        IsScrolling = true;

        var newPosition = new Vector3(-(newPage) * ScrollArea.PageSize, contentContainer.localPosition.y, contentContainer.localPosition.z);
        HOTween.To(contentContainer, 0.2f, new TweenParms().Prop("localPosition", newPosition).OnComplete(() => LoopCarousel()));

        // Log the user seeing the banner they see
        StatsManager.Instance.LogEvent("LobbyBannerView",
            new Dictionary<string, object>
            {
                {"source", Cards[newPage].ToString()}
            });
    }

    /// <summary>
    /// Take the first card, and attach it to the end of the list, resetting the scroll position
    /// </summary>
    private void LoopCarousel()
    {
        // Cleared first so the next advance is allowed even with a single card, which is never
        // rotated.
        IsScrolling = false;
        // Example with three cards and Spacing = PageSize = 18: after a scroll, the container is
        // at x = -18. The first card jumps to x = 54 (ContentLength) and moves to the end of the
        // list. The container returns to x = 0 and every card shifts back 18, giving 0, 18, 36.
        // The shown card is now index 0 and nothing moves on screen.
        if (Cards.Count > 1)
        {
            Cards[0].transform.localPosition = new Vector3(ScrollArea.ContentLength, Cards[0].transform.localPosition.y, Cards[0].transform.localPosition.z);
            Cards.Add(Cards[0]);
            Cards.RemoveAt(0);
            var newPosition = ScrollArea.contentContainer.transform.localPosition;
            newPosition.x += Spacing;
            ScrollArea.contentContainer.transform.localPosition = newPosition;

            foreach (var card in Cards)
            {
                var childPosition = card.transform.localPosition;
                childPosition.x -= Spacing;
                card.transform.localPosition = childPosition;
            }
        }
    }

    private void ClickCurrentCarouselItem()
    {
        Transform contentContainer = ScrollArea.contentContainer.transform;
        int currentPage = (int)Mathf.Round(-contentContainer.localPosition.x / ScrollArea.PageSize);

        // If the computed page is past the end of the list, only a warning is logged; a card
        // without CarouselLogic is ignored.
        if (Cards.Count > currentPage)
        {
            CarouselLogic logic = Cards[currentPage].GetComponent<CarouselLogic>();
            if (logic != null)
            {
                logic.TriggerClick();
            }
        }
        else
        {
            Debug.LogWarning(String.Format("Carousel currentPage greater than Cards list size; nothing to TriggerClick()."));
        }
    }
}
