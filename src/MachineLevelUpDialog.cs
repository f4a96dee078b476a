/*
 * Level-up dialog that sets a machine image and three texts in Init and plays the level-up clip.
 * It grows from zero scale when opened, and the OK button closes it and fires OnClose once.
 */
using UnityEngine;
using Holoville.HOTween;

public class MachineLevelUpDialog : DialogView
{
    public tk2dSprite MachineImage;
    public tk2dUIItem OkButton;
    public tk2dTextMesh MachineLevelText;
    public tk2dTextMesh LevelUpBonusText;
    public tk2dTextMesh DailyBonusText;

    public System.Action OnClose { get; set; }

    public void Init(string machineName, int machineLevel, double levelUpBonus, double dailyBonus)
    {
        MachineImage.SetSprite(machineName);
        MachineLevelText.text = machineLevel.ToString();
        LevelUpBonusText.text = string.Format("{0:n0}", levelUpBonus);
        DailyBonusText.text = string.Format("{0:n0}", dailyBonus);

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
    }

    /// <summary>
    /// The tween always ends at exactly (1,1,1) after half a second, whatever scale the prefab had.
    /// </summary>
    public override void Open()
    {
        // make sure the dialog is scaled down initially so it grows in when opened
        gameObject.transform.localScale = Vector3.zero;

        HOTween.To(
            gameObject.transform,
            .5f,
            new TweenParms()
                .Prop("localScale", new Vector3(1f, 1f, 1f))
            );
        
        base.Open();
    }

    void Start()
    {
        OkButton.OnClick += OnOkClick;
    }

    void OnOkClick()
    {
        Close();
        
        if (OnClose != null)
            OnClose();
        
        // Clearing the callback keeps a repeat click from running it again.
        OnClose = null;
    }
}
