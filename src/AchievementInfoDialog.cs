/*
 * Shows an achievement's title, description, credit reward and progress in a dialog, and closes on
 * the okay button after calling a one-shot close callback. Build reads the user's resource count
 * for the achievement, forces it to full if a completion resource already exists, clamps it to the
 * maximum, and shows it both as "n / max" text and as a clipped fill width.
 */
using UnityEngine;
using Engine;

public class AchievementInfoDialog : DialogView
{
	public tk2dTextMesh ProgressText;
	public tk2dClippedSprite ProgressFill;
	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	public tk2dTextMesh CreditReward;
	public tk2dUIItem OkayButton;

	public System.Action OnClose;

    void Start()
    {
        if (OkayButton != null)
        {
            OkayButton.OnClick += OkayButton_OnClick;
        }
    }

    void OkayButton_OnClick()
    {
        if (OnClose != null)
        {
            OnClose();
        }

        // Cleared after the call so a later click cannot run the same callback a second time.
        OnClose = null;

        Close();
    }

    public void Build(Achievement achievement, Engine.User user)
    {
		if (achievement == null)
		{
			return;
		}

        Title.text = achievement.Title;
        Description.text = achievement.Description;
        CreditReward.text = achievement.CreditReward.ToString();

        string resourceKey = achievement.GetResourceKey();
        int progress = (int)(user.GetResource(resourceKey).Count);
        int max = achievement.Count;

        //Find any existing rewards for this achievement
        if (user.Resources.ContainsKey(achievement.GetCompletionKey()))
        {
            // A completion key in the user's resources counts as finished, so the bar shows full
            // whatever the current count is.
            progress = max;
        }

        if (progress > max)
        {
            progress = max;
        }

        ProgressText.text = string.Format("{0} / {1}", progress, max);
        // After the clamp this is a fraction of the goal, e.g. 3 of 5 gives 0.6.
        float ratio = (float)progress / (float)max;

        //Set the fill clip rect
        if (ProgressFill != null)
        {
            Rect newRect = ProgressFill.ClipRect;
            // Only the width changes; the rect's x, y and height stay as they were.
            newRect.width = ratio;
            ProgressFill.ClipRect = newRect;
        }
    }
}
