/*
 * Shows a lobby piggy-bank button whose icon and stack of coin sprites show how full the current
 * piggy bank is. When the "PiggyBank" experiment is 1, Start wires the click, builds the coins,
 * computes the breakpoints and then shows coins. The order matters: UpdateCoinStack reads the
 * breakpoints from UpdateCurrentPiggyBank, which divides by the count of positions set in
 * CreateCoinStack. Bank status comes from PiggyBankManager. Clicking queues a collect dialog
 * through the UI's dialog manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class PiggyBankLobbyLogic : MonoBehaviour
{
    public tk2dUIItem PiggyBankButton;
    public tk2dSprite PiggyIcon;
    public GameObject PiggyBankCoins;
    public GameObject PiggyBankCoinPrefab;
    public Transform PiggyBankTooltipPosition;
    public PiggyBankTooltip PiggyBankTooltipPrefab;

    public PiggyBankTooltip PiggyBankTooltipInstance { get; private set; }

    private List<GameObject> m_piggyBankCoinStack;
    private List<Vector3> m_piggyBankCoinStackPositions;
    private List<double> m_piggyBankCoinStackBreakpoints;
    private UILogic m_ui;

    private void Start()
    {
        m_ui = FindObjectOfType<UILogic>();
        // With no button assigned, nothing is set up, including the tooltip.
        if (PiggyBankButton == null) return;

        if (UserManager.Instance.GetExperiment("PiggyBank") == 1)
        {
            PiggyBankButton.OnClick += PiggyBankButton_OnClick;
            CreateCoinStack();
            UpdateCurrentPiggyBank();
            UpdateCoinStack();
        }
        else
        {
            PiggyBankButton.gameObject.SetActive(false);
        }
        // The tooltip is created whether or not the experiment is on. It is parented beside the
        // button and starts hidden. PiggyBankTooltipPosition must be set whenever the prefab is.
        if (PiggyBankTooltipPrefab == null) return;
        
        PiggyBankTooltipInstance = Instantiate(PiggyBankTooltipPrefab);
        PiggyBankTooltipInstance.gameObject.SetActive(false);
        PiggyBankTooltipInstance.transform.parent = PiggyBankButton.transform.parent;
        PiggyBankTooltipInstance.transform.localPosition = PiggyBankTooltipPosition.localPosition;
        PiggyBankTooltipInstance.transform.localScale = new Vector3(1f,1f,1f);

    }

    public void CreateCoinStack()
    {
        // Local positions of each coin under PiggyBankCoins. There are 39 entries, and this count
        // sets how many coins and breakpoints exist.
        m_piggyBankCoinStackPositions = new List<Vector3>()
        {
            new Vector3(4.7f, -1.4f, 1f),
            new Vector3(5.4f, -1.3f, 1f),
            new Vector3(4.0f, -1.3f, 1f),

            new Vector3(4.7f, -1.2f, 1f),
            new Vector3(4.15f, -1.2f, 1f),
            new Vector3(5.2f, -1.2f, 1f),

            new Vector3(4.4f, -1.1f, 1f),
            new Vector3(4.7f, -1.1f, 1f),
            new Vector3(5.1f, -1.1f, 1f),

            new Vector3(4.5f, -1.0f, 1f),
            new Vector3(4.9f, -1.0f, 1f),

            new Vector3(4.6f, -0.9f, 1f),
            new Vector3(4.9f, -0.9f, 1f),

            new Vector3(4.7f, -0.8f, 1f),

            new Vector3(4.5f, -0.7f, 1f),
            new Vector3(4.7f, -0.6f, 1f),
            new Vector3(4.8f, -0.5f, 1f),
            new Vector3(4.7f, -0.4f, 1f),

            new Vector3(4.5f, -0.7f, 1f),
            new Vector3(4.7f, -0.6f, 1f),
            new Vector3(4.9f, -0.5f, 1f),
            new Vector3(4.7f, -0.4f, 1f),

            new Vector3(4.4f, -0.7f, 1f),
            new Vector3(4.7f, -0.6f, 1f),
            new Vector3(4.8f, -0.5f, 1f),
            new Vector3(4.7f, -0.4f, 1f),
            new Vector3(4.7f, -0.3f, 1f),
            new Vector3(4.5f, -0.2f, 1f),
            new Vector3(4.7f, -0.1f, 1f),
            new Vector3(4.8f, 0.0f, 1f),
            new Vector3(4.7f, 0.1f, 1f),
            new Vector3(4.5f, 0.2f, 1f),
            new Vector3(4.7f, 0.3f, 1f),
            new Vector3(4.9f, 0.4f, 1f),
            new Vector3(4.7f, 0.5f, 1f),
            new Vector3(4.4f, 0.6f, 1f),
            new Vector3(4.7f, 0.7f, 1f),
            new Vector3(4.8f, 0.8f, 1f),
            new Vector3(4.7f, 0.9f, 1f)
        };

        m_piggyBankCoinStack = new List<GameObject>();

        foreach (var pos in m_piggyBankCoinStackPositions)
        {
            var coin = (GameObject)Instantiate(PiggyBankCoinPrefab, Vector3.zero, Quaternion.identity);
            // A failed instantiate is skipped, so the coin list can end up shorter than the
            // positions list.
            if (coin == null) continue;
            
            coin.transform.parent = PiggyBankCoins.transform;
            coin.transform.localPosition = pos;
            coin.transform.localScale = new Vector3(1f,1f,1f);
            m_piggyBankCoinStack.Add(coin);
        }
    }

    public void UpdateCurrentPiggyBank()
    {
        var pb = PiggyBankManager.Instance.GetCurrentPiggyBank();
        if (pb == null)
        {
            // With no current bank, the button is hidden and no breakpoints are built.
            PiggyBankButton.gameObject.SetActive(false);
        }
        else
        {

            UpdateCurrentPiggyBankImage();

            // The top value is the Cutoff of the second-to-last contribution, which needs at least
            // two entries. It is split evenly across the positions: a cutoff of 3900 over 39
            // positions gives breakpoints 100, 200, … 3900.
            var maxValue = pb.PiggyBankContributions[pb.PiggyBankContributions.Count - 2].Cutoff;
            m_piggyBankCoinStackBreakpoints = new List<double>();
            var breakpoint = maxValue/m_piggyBankCoinStackPositions.Count;

            for (int i = 0; i < m_piggyBankCoinStackPositions.Count; i++)
            {
                m_piggyBankCoinStackBreakpoints.Add(breakpoint*(i+1));
            }
        }
    }

    public void UpdateCurrentPiggyBankImage()
    {
        var pb = PiggyBankManager.Instance.GetCurrentPiggyBank();
        if (pb == null) return;
        if (IsPiggyBankFull())
        {
            // A full bank uses the sprite named with a "_full" suffix, such as "pig_full" for
            // "pig".
            PiggyIcon.SetSprite(pb.ImgName + "_full");
        }
        else
        {
            PiggyIcon.SetSprite(pb.ImgName);
        }
    }
    public void UpdateCoinStack()
    {
        var pbPack = PiggyBankManager.Instance.GetCurrentPiggyBankPackage();
        if (pbPack == null)
        {
            return;
        }

        // Coin i shows only when the credits collected strictly exceed breakpoint i. With 100-step
        // breakpoints, 250 credits shows the first two coins, and exactly 200 also shows two.
        var currentCollection = pbPack.GetGrantValue("Credits");

        for (int i = 0; i < m_piggyBankCoinStackBreakpoints.Count; i++)
        {
            m_piggyBankCoinStack[i].gameObject.SetActive(currentCollection > m_piggyBankCoinStackBreakpoints[i]);
        }
    }

    private void PiggyBankButton_OnClick()
    {
        var dialog = m_ui.DialogManager.CreateAndQueueDialog<PiggyBankCollectDialog>("PiggyBankCollectDialog", false, "DialogPrefabs/");
        dialog.Init();
    }

    public bool IsPiggyBankFull()
    {
        return PiggyBankManager.Instance.IsPiggyBankFull();
    }
}
