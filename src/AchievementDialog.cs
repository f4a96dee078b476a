/*
 * Fills an achievement screen for a user by showing three resource counts and then walking the
 * group widgets in order. Each widget is matched to the config achievements whose Group equals its
 * 1-based position. Each slot is marked locked, active or finished, and its click is routed to
 * OnLockedClick or OnInfoClick. Groups unlock in sequence: once one group is not fully complete,
 * every slot of every later group is locked. Last, the attached audio source's volume is set from
 * the current user's mute setting.
 */
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementDialog : MonoBehaviour
{

   
    public List<AchievementGroupUI> Groups;
    public tk2dUIItem PlayButton;
    public tk2dUIItem RulesButton;
    public tk2dUIItem LobbyButton;
    public tk2dTextMesh WaterText;
    public tk2dTextMesh FireText;
    public tk2dTextMesh LightningText;

    public tk2dUIItem LockedDialogButton;

    public Action<Engine.Achievement> OnInfoClick;
    public Action OnLockedClick;

    void Start()
    {
    }

    public void ShowLockedDialog(string text)
    {
        // The UILogic is found by a scene-wide search on each call and is used without a null
        // check, so one must exist in the scene.
        UILogic logic = (UILogic)FindObjectOfType(typeof(UILogic));
        logic.ShowGenericDialog("LOCKED", text, null, false, true);
    }

    public void Build(User user, GameConfig config)
    {
        var water = user.GetResource("Water");
        WaterText.text = water.Count.ToString();        

        var fire = user.GetResource("Fire");
        FireText.text = fire.Count.ToString();

        var lightning = user.GetResource("Lightning");
        LightningText.text = lightning.Count.ToString();

        bool lastComplete = true;


        for (int i = 0; i < Groups.Count; i++)
        {
            var group = Groups[i];
            int groupId = i + 1;
            // Slot groups are 1-based, so Groups[0] shows the achievements with Group == 1, in
            // config order, and slot subQ shows the subQ-th of them.
            var subs = config.Achievements.Where(a => a.Group == groupId).ToArray();

            int subQuestComplete = 0;
            var activeSubs = GameConfig.Instance.GetActiveAchievements(user, groupId);
            for (int subQ = 0; subQ < group.Items.Count; subQ++)
            {
                // Slots beyond the number of configured achievements get null and fall into the
                // locked branch.
                var subQuest = subQ < subs.Length ? subs[subQ] : null;
                // After an incomplete earlier group, this group's slots are locked even when
                // achievements exist for them.
                if (subQuest == null || !lastComplete)
                {
                    group.Lock(subQ);
                    group.OnClick(subQ, () =>
                    {
                        if (OnLockedClick != null)
                        {
                            OnLockedClick();
                        }
                    });
                }
                else
                {
                    group.SetText(subQ, subQuest.Title, subQuest.Icon);

                    // Completion is read only from whether the user holds a resource under the
                    // achievement's completion key, not from any count.
                    bool complete = user.Resources.ContainsKey(subQuest.GetCompletionKey());

                    group.Complete(subQ, complete);

                    if (complete)
                        subQuestComplete += 1;

                    // subQuest is declared inside the loop, so each slot's lambda captures its own
                    // achievement.
                    group.OnClick(subQ, () =>
                    {
                        if (OnInfoClick != null)
                        {
                            OnInfoClick(subQuest);
                        }
                    });
                }            
            }

            // For example, 3 achievements with 3 complete shows the group as completed and keeps
            // later groups open. A group with no achievements never counts as complete, so it
            // locks every group after it.
            if (subQuestComplete == subs.Length && subs.Length > 0)
            {
                group.ShowCompleted();
            }
            else
            {
                lastComplete = false;
            }
        }

        var music = GetComponent<AudioSource>();
        if (music != null)
        {
            // A muted user gets volume 0, otherwise full volume, and this is applied only when the
            // dialog has its own AudioSource.
            if (UserManager.Instance.User.MuteMusic)
                music.volume = 0;
            else
                music.volume = 1;
        }

    }


}
