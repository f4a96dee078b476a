/*
 * Shows the info card for one slot machine. Init works out the card prefab's name from the machine
 * config and loads it from the latest slot bundle or from Resources. It then instantiates the card
 * under this dialog, uses the card's first UI item as the play button, lifts its masks, and passes
 * the config to the card's payout panel. Opening and closing are both logged with the source
 * string and machine name stored by Init. Close also raises OnPlayClicked.
 */
using UnityEngine;
using System;

public class IndividualMachineInfoDialog : DialogView
{
    public tk2dUIItem PlayButton;
    public static string INFO_BUTTON = "infoButton";
    public static string AUTO_POP = "autoPop";
    public static string ACHIEVEMENT_BUTTON = "achievementButton";

    private string Source;
    private Engine.SlotConfig Config;

    public event Action OnPlayClicked;

    void Start()
    {

    }

    /// <summary>
    /// A non-null prefab skips the name lookup and loading, but it is still instantiated and wired
    /// the same way.
    /// </summary>
    public void Init(Engine.SlotConfig config, string source, GameObject prefab = null)
    {
        string machineSmall = config.Name + "_reward";
        Source = source;
        Config = config;

        // Example: a multi-line config named "Alpha" with more than one machine variant, where the
        // user's variant is 2, gives "Alpha_reward_physical2". Variant 0 adds no suffix.
        if(!(config is Engine.SingleLineSlotConfig))
            machineSmall +="_physical";

        if(config.MachineVariants > 1)
        {
            int variant = UserManager.Instance.GetExperiment("Machine" + config.Name);
            if(variant > 0)
            {
                machineSmall += variant;
            }
        }
        if (prefab == null)
        {
            if (SlotLoader.LatestLoader != null)
            {
                prefab = SlotLoader.LatestLoader.Bundle.LoadAsset<GameObject>(machineSmall);
            }
            else
            {
                prefab = Resources.Load(machineSmall) as GameObject;
            }
        }

        // A card that cannot be loaded throws, so the dialog is not shown without its card.
        if (prefab == null)
        {
            throw new NullReferenceException("Could not load prefab: " + machineSmall + ".prefab to show the machine info dialog");
        }

        prefab = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        prefab.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
        prefab.SetParent(gameObject);
        tk2dUIItem[] buttons = prefab.GetComponentsInChildren<tk2dUIItem>();
        // The first tk2dUIItem in the card's hierarchy is taken as the play button, so the card
        // prefab needs at least one.
        PlayButton = buttons[0];
        PlayButton.OnClick += Close;

        tk2dUIMask[] masks = prefab.GetComponentsInChildren<tk2dUIMask>();
        for(int i = 0; i < masks.Length; i++)
        {
            tk2dUIMask mask = masks[i];
            if(mask != null && mask.gameObject != null && mask.gameObject.transform != null)
            {
                var newPos = mask.gameObject.transform.localPosition;
                // Each mask is moved to z -10 with depth 35 and rebuilt, so that it keeps clipping
                // the card now that the card sits inside this dialog.
                newPos.z = -10;
                mask.gameObject.transform.localPosition = newPos;
                mask.depth = 35;
                mask.Build();
            }
        }
        // Only a panel on the card's root object is found, and only the first one gets the config.
        IndividualMachineInfoPanel[] panels = prefab.GetComponents<IndividualMachineInfoPanel>();
        if(panels != null && panels.Length > 0)
        {
            panels[0].Init(config);
        }
        
        
        StatsManager.Instance.LogEvent("individualMachineInfoDialogView",new System.Collections.Generic.Dictionary<string, object>{ { "source", Source }, { "machine", Config.Name } });
    }

    public override void Close()
    {
        // Logged before base.Close, using the source and machine that Init stored.
        StatsManager.Instance.LogEvent("individualMachineInfoDialogClose",new System.Collections.Generic.Dictionary<string, object>{ { "source", Source }, { "machine", Config.Name } });
        base.Close();

        if(OnPlayClicked != null)
            OnPlayClicked();
    }
}
