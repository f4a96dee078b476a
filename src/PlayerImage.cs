/*
 * Shows a player's avatar on a tk2d sprite. With a social ID it downloads that ID's picture.
 * Without one it picks a fake picture from the player name, either a sprite from a fallback
 * collection or one of 187 numbered remote images. Downloaded textures go into a static cache
 * keyed by URL and shared by every instance, where null marks a failed load. profilePicId records
 * the ID or name last applied, so repeat calls for the same player do nothing, and the shared
 * loading texture shows while a download runs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;



public class PlayerImage
{
	/// <summary>
	/// Fake picture numbers run from 1 to 187: hash % 187 + 1, formatted as three digits, so 5
	/// becomes "005".
	/// </summary>
	const int FAKE_PIC_COUNT = 187;

    /// <summary>
    /// Keyed by full URL and never pruned here. A null value makes later lookups show the loading
    /// texture instead of making a new request.
    /// </summary>
    public static Dictionary<string, Texture2D> ProfilePictures = new Dictionary<string, Texture2D>();

    public tk2dSprite ProfilePic;

	
	private string Name;
	private string FacebookId;
	public tk2dSpriteCollectionData FallbackFakePlayerIconCollection {get; set;}
	public tk2dSpriteCollectionData DefaultIconCollection {get; set;}
	
	/// <summary>
	/// Set only once a picture is applied, so calls made before a download finishes do not match
	/// it.
	/// </summary>
	private string profilePicId;

	/// <summary>
	/// Sets up the profile pictures.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="facebookId">Facebook identifier.</param>
	/// <param name="profilePic">Profile pic.</param>
	public void SetupProfilePic(string name, string facebookId, tk2dSprite profilePic)
	{
        Name = name;
        FacebookId = facebookId;
        ProfilePic = profilePic;
        // The fields are stored before this check, so a hidden sprite still records the new
        // player.
        if(ProfilePic == null || !ProfilePic.isActiveAndEnabled)
        {
            return;
        }

		if (!String.IsNullOrEmpty (FacebookId)) 
		{
			if (profilePicId == FacebookId) {
				return;
			}

			string pictureUrl = FacebookManager.GenerateFBImageURL (FacebookId);

			if (ProfilePictures.ContainsKey (pictureUrl)) {
				profilePicId = FacebookId;
				SetupProfilePicture (ProfilePictures [pictureUrl]);
			} else {
				SetupProfilePicture (PersistedLogicManager.Instance.profilePicLoading);

				// Checks the sprite again on completion because it may have been hidden or
				// destroyed during the download.
				UnityRunner.Instance.StartCoroutine (LoadProfilePic (pictureUrl, (Texture2D texture2D) => 
                {
                    if (ProfilePic == null || !ProfilePic.isActiveAndEnabled)
                    {
                        return;
                    }

					//Insert The New Profile Pic
					if (texture2D != null) {
						// Keeps whichever texture reached the cache first when several requests
						// for the same URL finish.
						if (!ProfilePictures.ContainsKey (pictureUrl)) {
							ProfilePictures [pictureUrl] = texture2D;
						}
						
						profilePicId = FacebookId;
						SetupProfilePicture (texture2D);
					} else {
						SetupProfilePicture (PersistedLogicManager.Instance.profilePicLoading);

						profilePicId = FacebookId;
						
						if (!ProfilePictures.ContainsKey (pictureUrl)) {
							// Caches null so later calls for this URL show the loading texture
							// without a new request.
							ProfilePictures [pictureUrl] = null;
						}
					}
				}, () => {
                    SetupProfilePicture (PersistedLogicManager.Instance.profilePicLoading);

					profilePicId = FacebookId;
					
					if (!ProfilePictures.ContainsKey (pictureUrl)) {
						ProfilePictures [pictureUrl] = null;
					}
				}));
			}
		}
		else
		{
			SetupFakePicture(name);
		}
	}
	
	
	
	private void SetupProfilePicture(Texture texture2D)
	{
		if (texture2D == null) 
		{
			SetupProfilePicture (PersistedLogicManager.Instance.profilePicLoading);
		}
		else 
		{
			ProfilePic.gameObject.SetActive (true);
			Renderer rend = ProfilePic.gameObject.GetComponent<Renderer>();
			// Renderer.material gives this renderer its own material instance, so other sprites
			// keep their textures.
			rend.material.mainTexture = texture2D;
			
			MeshFilter filter = ProfilePic.gameObject.GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null)
			{
				// Resets the first four UVs to the full 0..1 square so the whole downloaded
				// texture shows instead of an atlas region. The change is written to sharedMesh,
				// so every renderer using that mesh sees it.
				Vector2[] uvs = filter.sharedMesh.uv;
				uvs[0] = new Vector2(0, 0);
				uvs[1] = new Vector2(1, 0);
				uvs[2] = new Vector2(0, 1);
				uvs[3] = new Vector2(1, 1);
				filter.sharedMesh.uv = uvs;
			}
		}
	}
	
	private void SetupFakePicture (string playerName)
	{
		if(ProfilePic == null)
			return;
	
        if(Name == "You")
        {
            profilePicId = Name;
            SetupProfilePicture(PersistedLogicManager.Instance.profilePicYou);
        }
        else if(Name == "VIPYou")
        {
            // This name hides the picture entirely.
            ProfilePic.gameObject.SetActive(false);
        }
        else
        {
            if(profilePicId == Name)
                return;

            if (FallbackFakePlayerIconCollection != null)
            {
                // This collection path does not set profilePicId, so each call picks the sprite
                // again.
                int index = Math.Abs(playerName.GetHashCode()) % FallbackFakePlayerIconCollection.Count;
                ProfilePic.SetSprite(FallbackFakePlayerIconCollection, index);
                
            }
            else
            {
                // A hash with remainder 4 gives 5, pictureID "005" and the URL base + "005.png".
                ulong convertedName = CalculateHash(Name) % FAKE_PIC_COUNT + 1;

                string pictureID = convertedName.ToString("000");

                string pictureUrl = PROFILE_PIC_URL_BASE + pictureID + ".png";

                if (ProfilePictures.ContainsKey(pictureUrl))
                {
                    profilePicId = Name;

                    SetupProfilePicture(ProfilePictures[pictureUrl]);
                    return;
                }
                else
                {
                    SetupProfilePicture(PersistedLogicManager.Instance.profilePicLoading);

                    // Attempt to load the profile pic file from our servers.
                    UnityRunner.Instance.StartCoroutine(LoadProfilePic(pictureUrl, texture2D =>
                    {
                        if (ProfilePic == null || !ProfilePic.isActiveAndEnabled)
                        {
                            return;
                        }

                        // If the HTTP request succeeded, then cache and use the response.
                        if (texture2D != null)
                        {
                            if (!ProfilePictures.ContainsKey(pictureUrl))
                            {
                                ProfilePictures[pictureUrl] = texture2D;
                            }

                            profilePicId = Name;

                            SetupProfilePicture(texture2D);
                        }
                        else
                        {
                            SetupProfilePicture(PersistedLogicManager.Instance.profilePicLoading);

                            profilePicId = Name;

                            // Cache the empty profile pic for the profile url so that we don't try to load that pic again.
                            if (!ProfilePictures.ContainsKey(pictureUrl))
                            {
                                ProfilePictures[pictureUrl] = null;
                            }
                        }
                    }, () =>
                    {
                        SetupProfilePicture(PersistedLogicManager.Instance.profilePicLoading);

                        profilePicId = Name;

                        // Cache the empty profile pic for the profile url so that we don't try to load that pic again.
                        if (!ProfilePictures.ContainsKey(pictureUrl))
                        {
                            ProfilePictures[pictureUrl] = null;
                        }
                    }));
                }
            }
        }

    }

    private ulong CalculateHash(string str)
    {
        // Adds each character code and then multiplies, wrapping modulo 2^64 in an unchecked
        // context. The result depends only on the characters, so a given name always maps to the
        // same picture.
        ulong hash = 3074457345618258791;
        for (int i = 0; i < str.Length; i++)
        {
            hash += str[i];
            hash *= 3074457345618258799;
        }

        return hash;
    }

    private static System.Collections.IEnumerator LoadProfilePic(string url, Action<Texture2D> callback, Action error)
    {
        UnityWebRequest www = UnityWebRequest.GetTexture(url);

        yield return www.Send();
        // With no callback, neither callback nor error runs.
        if (callback != null)
        {
            if (UnityWebRequestEx.IsSuccessfulRequest(www))
            {
                callback((www.downloadHandler as DownloadHandlerTexture).texture);
            }
            else if (error != null)
            {
                error();
            }
        }
    }

	/// <summary>
	/// Static readonly, so it is set before any instance method builds a URL from it.
	/// </summary>
	private static readonly string PROFILE_PIC_URL_BASE = PlatformConstants.REMOTE_BASE + "/ProfilePictures/profile_pic_";
}
