/*
 * Fills one friend row with a name, a button label reading invite or gift, a checkbox and a
 * profile picture. Populate sets the texts, starts the picture download and stores the user and
 * the send callback that SendGift later invokes. Downloads are throttled through one static set of
 * pending URLs shared by every cell, allowing at most six at a time. When the texture arrives, it
 * is put on the image renderer and the mesh UVs are reset to cover the whole photo.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.Collections.Generic;

public class FBFriendCell : MonoBehaviour
{
    private const int MaxLoadRequests = 6;

    // A queue to throttle texture downloads.
    private static HashSet<string> PendingProfilePictures = new HashSet<string>();

    public tk2dSprite Image;     // Image sprite on prefab.
    public tk2dTextMesh Name;     // Name text on prefab.
    public tk2dTextMesh ButtonText; // Title for Button
    public tk2dUIToggleButton Checkbox; // Checkbox object for prefab.

    public Action SendGiftCallback { get; set; }
    public FBUser User { get; set; }

    void Start()
    {
    }

    public bool IsChecked()
    {
        if (Checkbox == null)
        {
            return false;
        }

        return Checkbox.IsOn;
    }

    public void Populate(FBUser user, Action sendGiftCallback, bool isInvite)
    {
        // The early return also skips storing the user and callback, so SendGift does nothing for
        // such a cell.
        if (user == null || UnityRunner.Instance == null)
        {
            return;
        }
        if (isInvite)
        {
            ButtonText.text = "SEND INVITE";
        }
        else
        {
            ButtonText.text = "SEND GIFT";
        }

        if (Name != null && !string.IsNullOrEmpty(user.Name))
        {
            Name.text = user.Name;
        }

        // The coroutine runs on UnityRunner rather than on this cell, so the callback must check
        // that the image still exists and is active before using the texture.
        UnityRunner.Instance.StartCoroutine(LoadProfilePic(user.ImageUrl, (t) =>
        {
            if (t == null)
            {
                Debug.LogError("Bad texture from profile pic");
                return;
            }

            if (Image == null || Image.gameObject == null || !Image.gameObject.activeInHierarchy)
            {
                return;
            }

            Renderer renderer = Image.gameObject.GetComponent<Renderer>();
            if (renderer == null)
            {
                return;
            }

            renderer.material.mainTexture = t;

            MeshFilter mf = Image.gameObject.GetComponent<MeshFilter>();
            if (mf == null)
            {
                return;
            }

            // Sets the four UVs to the texture's corners so the whole downloaded photo shows
            // instead of a sprite atlas region.
            Vector2[] uv = mf.sharedMesh.uv;

            uv[0] = new Vector2(0, 0);
            uv[1] = new Vector2(1, 0);
            uv[2] = new Vector2(0, 1);
            uv[3] = new Vector2(1, 1);

            mf.sharedMesh.uv = uv;
        }));

        User = user;
        SendGiftCallback = sendGiftCallback;
    }

    public void SendGift()
    {
        if (SendGiftCallback != null)
        {
            SendGiftCallback();
        }
    }

    private IEnumerator LoadProfilePic(string url, Action<Texture2D> callback)
    {
        // Waits one frame at a time while six or more downloads are pending.
        while (PendingProfilePictures.Count >= MaxLoadRequests)
        {
            // Need to wait if we have more than Max concurrent downloads.
            yield return null;
        }

        PendingProfilePictures.Add(url);

        try
        {
            using (UnityWebRequest www = UnityWebRequest.GetTexture(url))
            {
                yield return www.Send();

                if (callback != null)
                {
                    callback((www.downloadHandler as DownloadHandlerTexture).texture);
                }
            }
        }
        finally
        {
            // The finally block frees the slot once the request finishes, even if the callback
            // throws.
            PendingProfilePictures.Remove(url);
        }
    }
}
