/*
 * Shows a mission's description text and art, and closes itself on the close button or three
 * seconds after Init.
 */
using System.Collections;
using UnityEngine;

public class MissionInfoDialog : DialogView
{
    public tk2dTextMesh MissionDescription;
    public tk2dSprite MissionSprite;
    public tk2dUIItem closeButton;

    public void Init(string missionText, string artAsset, tk2dSpriteCollectionData artSet = null)
    {
        // Unity cannot start a coroutine on an inactive object, so the auto-close is skipped when
        // the dialog is not active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine("WaitToClose");
        }
        if (closeButton != null)
        {
            closeButton.OnClick += CloseButton_OnClick;
        }
        MissionDescription.text = missionText;
        if (artSet == null)
        {
            MissionSprite.SetSprite(artAsset);
        }
        else
        {
            // Art from an explicit sprite collection is shrunk to 40% and shifted 30 units left.
            MissionSprite.SetSprite(artSet, artAsset);
            MissionSprite.scale = MissionSprite.scale * 0.4f;
            MissionSprite.transform.localPosition += new Vector3(-30, 0, 0);
        }
    }

    IEnumerator WaitToClose()
    {
        yield return new WaitForSeconds(3.0f);
        Close();
    }

    protected void CloseButton_OnClick()
    {
        Close();
    }
}
