/*
 * Asks the player to rate a machine from one to five and pays a credit reward for submitting.
 * Start wires the close button and rating tabs, sets the submit button's background to gray and
 * takes the reward from config. Init sets the machine name, spin count and art, and logs the view.
 * The submit handler is attached only once a rating is chosen, so the player cannot submit without
 * one. Dismissing stores the dismissal time; submitting writes a rated marker, adds credits, saves
 * and raises OnAward.
 */
using System;
using Collapsing;
using UnityEngine;
using Engine;

public class NPSDialog : DialogView
{
    public tk2dSlicedSprite Background;
    public tk2dSprite Image;
    public tk2dTextMesh TitleText;
    public TabSet RadioButtons;
    public tk2dUIItem ActionButton;
    public tk2dUIItem XButton;
    public event Action OnAward;

    private Action ClickAction;

    private string MachineName;
    private double SpinCount;
    private int Rating = 0;
    /// <summary>
    /// Default payout. Start replaces it with the configured survey reward whenever that value is
    /// zero or more.
    /// </summary>
    private double Reward = 3000;

    private void Start()
    {
        XButton.OnClick += XButton_Click;
        GenericButton actionButton = ActionButton.GetComponent<GenericButton>();
        actionButton.SetBackground("ui_button_chrome_gray");
        RadioButtons.TabClick += OnRadioButtonsClicked;

        double tmpReward = GameConfig.Instance.ManagedGameConfig.NPSSurveyReward;
        if (tmpReward >= 0)
        {
            Reward = tmpReward;
        }
    }

    public void Init(string machineName, double spinCount)
    {
        MachineName = machineName;
        SpinCount = spinCount;

        // A downloaded lobby card texture for the machine is preferred. If the map has the key but
        // a null texture, the image is left as it is. Machines not in the map use a sprite named
        // after the machine.
        if (Util.RemoteLobbyCardMap.ContainsKey(MachineName))
        {
            Texture2D cardTexture = Util.RemoteLobbyCardMap[MachineName];
            if (cardTexture != null)
            {
                Tk2dUtil.SwitchToTexture(Image, cardTexture);
            }
        }
        else
        {
            Image.SetSprite(MachineName);
        }
        StatsManager.Instance.LogEvent("rateMachineDialogView", new System.Collections.Generic.Dictionary<string, object>
        {
            { "machine", MachineName },
        });
    }

    public void OnRadioButtonsClicked(object sender, TabEventArgs e)
    {
        OnRadioButtonClicked(e.Tab);
    }

    public void OnRadioButtonClicked(Tab tabClicked)
    {
        // Tabs 0 to 4 map to ratings 1 to 5. Any other tab keeps the default rating of 1.
        int newRating = 1;
        if (tabClicked == RadioButtons.Tabs[0])
        {
            newRating = 1;
        }
        else if (tabClicked == RadioButtons.Tabs[1])
        {
            newRating = 2;
        }
        else if (tabClicked == RadioButtons.Tabs[2])
        {
            newRating = 3;
        }
        else if (tabClicked == RadioButtons.Tabs[3])
        {
            newRating = 4;
        }
        else if (tabClicked == RadioButtons.Tabs[4])
        {
            newRating = 5;
        }
        Rating = newRating;
        GenericButton actionButton = ActionButton.GetComponent<GenericButton>();
        // The gray background means no handler is attached yet. The submit handler is therefore
        // added only on the first rating, and later clicks only change Rating.
        if (actionButton.BackgroundId == "ui_button_chrome_gray")
        {
            ActionButton.OnClick += ActionButton_Click;
            actionButton.SetBackground("ui_button_chrome_yellow");
        }
    }

    private void XButton_Click()
    {

		User user = UserManager.Instance.User;
		// Stored as the number of seconds elapsed since DateTime.MinValue, in UTC.
		double currentTime = (DateTime.UtcNow - DateTime.MinValue).TotalSeconds;
		user.SetResource("NPSDismissedTime", currentTime);
		
        StatsManager.Instance.LogEvent("rateMachineDialogCancel", new System.Collections.Generic.Dictionary<string, object>
        {
            { "machine", MachineName },
        });
        OnClose();
    }

    private void ActionButton_Click()
    {
        User user = UserManager.Instance.User;
        // A resource named after the machine with the suffix "_NPSRated" and a count of 1 is
        // written to the user.
        user.UpdateResource(new Resource
        {
            Name = MachineName + "_NPSRated",
            Count = 1
        });
        UserManager.Instance.User.Credits += Reward;
        // Saved right after the credit grant, before the analytics and callbacks run.
        UserManager.Instance.Save(true);
        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "npsSurvey", Reward);
        // isFeatured is reported as true only when the user's isFeatured resource count is exactly
        // 1.
        StatsManager.Instance.LogEvent("rateMachineDialogCompleted", new System.Collections.Generic.Dictionary<string, object>
        {
            { "rating", Rating },
            { "machine", MachineName },
            { "spinsPriorToReview", SpinCount },
            { "isFeatured", UserManager.Instance.User.GetResource("isFeatured").Count == 1 },
        });

        if (OnAward != null)
        {
            OnAward();
        }

        LobbyBaseBehaviour lobby = (LobbyBaseBehaviour)FindObjectOfType(typeof(LobbyBaseBehaviour));
        // If a lobby exists in the scene, EmitCoinDoobers is called on it before closing.
        if (lobby) lobby.EmitCoinDoobers();
        OnClose();
    }

    private void OnClose()
    {
        Close();
    }
}
