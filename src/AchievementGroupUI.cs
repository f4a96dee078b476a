/*
 * Drives one row of achievement slots. Each entry in Items is a sprite whose child text mesh and
 * optional child icon sprite are shown, hidden or filled according to the slot's state, and whose
 * tk2dUIItem holds one click callback. Indexes at or past Items.Count are ignored by every
 * per-slot method. AchievementDialog calls either Lock, or SetText followed by Complete, for each
 * slot, then ShowCompleted for a finished group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementGroupUI : MonoBehaviour
{
    public GameObject CompletedUI;
    public GameObject InProgressUI;
    public List<tk2dSprite> Items;

    void Start()
    {

    }

    void Update()
    {

    }


    public void ShowCompleted()
    {
        InProgressUI.SetActive(false);
        CompletedUI.SetActive(true);
    }



    public void Lock(int index)
    {
        if (index >= Items.Count)
            return;

        var sprite = Items[index];
        sprite.SetSprite("achievement_task_locked");
        // Every slot sprite needs a child tk2dTextMesh, since the result is used here without a
        // null check.
        var text = GetChild<tk2dTextMesh>(sprite.gameObject);
        text.gameObject.SetActive(false);

        // GetChild skips the slot sprite itself, so this finds the icon child rather than the slot
        // background.
        var icon = GetChild<tk2dSprite>(Items[index].gameObject);
        if (icon != null)
        {
            icon.gameObject.SetActive(false);
        }
    }

    public void Complete(int index, bool isComplete)
    {
        if (index >= Items.Count)
            return;
        var sprite = Items[index];
        if (isComplete)
        {
            sprite.SetSprite("achievement_task_finished");
        }
        else
        {
            sprite.SetSprite("achievement_task_active");
        }

        var text = GetChild<tk2dTextMesh>(sprite.gameObject);
        // Shows the text again, because Lock may have hidden it when the same slot was built
        // earlier.
        text.gameObject.SetActive(true);

    }

    public void SetText(int index, string text, string image = null)
    {
        if (index >= Items.Count)
            return;

        var textComp = GetChild<tk2dTextMesh>(Items[index].gameObject);
        if (textComp != null)
        {
            textComp.text = text;
            textComp.Commit();
        }

        var icon = GetChild<tk2dSprite>(Items[index].gameObject);
        if (icon != null)
        {
            // A null or empty image name hides the icon instead of setting an empty sprite.
            if (string.IsNullOrEmpty(image))
            {
                icon.gameObject.SetActive(false);
            }
            else
            {
                icon.gameObject.SetActive(true);
                icon.SetSprite(image);
            }
        }

    }

    public void OnClick(int index, Action callback)
    {
        if (index >= Items.Count)
            return;

        var button = Items[index].gameObject.GetComponent<tk2dUIItem>();
        if (button != null)
        {
            // Handlers are cleared before the new one is added, so rebuilding the dialog leaves
            // one callback per slot.
            button.ClearEvents();
            button.OnClick += callback;
        }
    }

    static T GetChild<T>(GameObject parent) where T : MonoBehaviour
    {
        // The search includes inactive objects and the parent itself, which is filtered out. The
        // first matching descendant is returned, or null when there is none.
        return (from s in parent.GetComponentsInChildren<T>(true) where s.gameObject != parent select s).FirstOrDefault();
    }


}
