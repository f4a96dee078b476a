/*
 * Fills one row of received gifts with the sender's name, the gift reward and the sender's
 * picture. The name falls back to "A friend" and the picture is skipped when the friend or their
 * image URL is missing. The reward is the count of the "BasicGift" gift in the user's last bundle
 * config. Downloads are not throttled, and Dispose, also run on destroy, drops the held request.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.Collections.Generic;

public class FBGiftCell : MonoBehaviour
{
    public tk2dSprite Image;     // Image sprite on prefab.
    public tk2dTextMesh Name;     // Name text on prefab.
    public tk2dTextMesh Reward;     // Amount of free coins to be won

    public FBRequest Request { get; private set; }

    public virtual void Populate(FBRequest request, FBUser friend)
    {
        Request = request;

        string name = "A friend";
        if (friend != null)
        {
            name = friend.Name;
        }

        if (Name != null)
        {
            Name.text = name;
        }

        if (Reward != null)
        {
            // Shows the reward with a leading plus and no decimals, for example "+500".
            Reward.text = "+" + Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("BasicGift").Count, false, false, Util.DecimalFormat.NoDecimals);
        }

        if (friend == null || string.IsNullOrEmpty(friend.ImageUrl))
        {
            return;
        }
        string imageUrl = friend.ImageUrl;
        UnityRunner.Instance.StartCoroutine(LoadProfilePic(imageUrl, t =>
        {
            if (t == null)
            {
                Debug.LogError("Bad texture from profile pic");
                return;
            }

            // Unity's overloaded null check detects a cell destroyed while the download ran on
            // UnityRunner.
            if (this == null || gameObject == null || Image == null || Image.gameObject == null)
            {
                return;
            }

            Renderer renderer = Image.gameObject.GetComponent<Renderer>();
            if (renderer == null || renderer.material == null)
            {
                return;
            }

            renderer.material.mainTexture = t;

            MeshFilter mf = Image.gameObject.GetComponent<MeshFilter>();
            if (mf == null)
            {
                return;
            }

            // Maps the four vertices to the full texture so the whole photo is shown.
            Vector2[] uv = mf.sharedMesh.uv;

            uv[0] = new Vector2(0, 0);
            uv[1] = new Vector2(1, 0);
            uv[2] = new Vector2(0, 1);
            uv[3] = new Vector2(1, 1);

            mf.sharedMesh.uv = uv;
        }));
    }

    public void Dispose()
    {
        Request = null;
    }

    private void OnDestroy()
    {
        Dispose();
    }


    /// <summary>
    /// Unlike the friend cell's loader, this one starts at once with no limit on concurrent
    /// downloads.
    /// </summary>
    private IEnumerator LoadProfilePic(string url, Action<Texture2D> callback)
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
}
