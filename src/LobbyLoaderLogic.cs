/*
 * Loading scene that chooses and loads the lobby. Start hides any existing UILogic camera and
 * starts LoadLobbyAsync. That coroutine picks a built-in lobby scene from the last bundle config,
 * or downloads a remote lobby first. Meanwhile Update copies whichever is active, the remote
 * download progress or the scene load progress, onto the bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class LobbyLoaderLogic : MonoBehaviour
{
  public LoadingBar ProgressBar;

  private AsyncOperation Async;

  public Camera LoadCam;

  private LobbyLoader Loader;

  // Use this for initialization
  private void Start()
  {
    this.LoadCam.transparencySortMode = TransparencySortMode.Orthographic;
    if ((UILogic)FindObjectOfType(typeof(UILogic)) != null)
    {
      ((UILogic)FindObjectOfType(typeof(UILogic))).Camera.gameObject.SetActive(false);
    }
    StartCoroutine(this.LoadLobbyAsync());
  }

  // Update is called once per frame
  private void Update()
  {
    // Download progress takes priority while a remote loader has a live request.
    if ((this.Loader != null) && (this.Loader.Request != null))
    {
      this.ProgressBar.Value = this.Loader.Request.downloadProgress;
    }
    else if (this.Async != null) 
    {
      this.ProgressBar.Value = this.Async.progress;
    }
  }

  private IEnumerator LoadLobbyAsync()
  {
    System.GC.Collect();
    LobbyConfig lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(UserManager.Instance.User.CurrentLobby);
    if (lobbyConfig != null)
    {
      // These checks run in order. The first match starts loading its scene and ends the
      // coroutine.
      if (UserManager.Instance.User.LastBundleConfig.IsFullLobby())
      {
        this.Async = Application.LoadLevelAsync("LobbyFull");
        yield break;
      }
      else if (UserManager.Instance.User.LastBundleConfig.IsOrthoLobby())
      {
        this.Async = Application.LoadLevelAsync("LobbyOrtho");
        yield break;
      }
      else if (UserManager.Instance.User.LastBundleConfig.IsOrthoLobbyBigCards())
      {
        this.Async = Application.LoadLevelAsync("LobbyOrthoBigCards");
        yield break;
      }
      else if (UserManager.Instance.User.LastBundleConfig.Lobbies[0].Filename.ToLower() == "lobbybase")
      {
        this.Async = Application.LoadLevelAsync("LobbyBase");
        yield break;
      }
      else if (lobbyConfig.IsRemote)
      {
        // After the download the loader is cleared, so Update switches to scene progress, and
        // execution continues to load "Lobby1".
        this.Loader = new LobbyLoader(lobbyConfig);
        Debug.Log("Attempting to load remote lobby from: " + this.Loader.GetAssetUrl());
        yield return StartCoroutine(this.Loader.Load());
        this.Loader = null;
      }
    }
    else if (UserManager.Instance.User.CurrentLobby == -1) 
    {
      this.Async = Application.LoadLevelAsync("LobbyOrthoVIPBigCards");
      yield break;
    }

    // Reached after a remote download, for a non-remote config that matched none of the checks
    // above, or when no config exists and CurrentLobby is not -1.
    this.Async = Application.LoadLevelAsync("Lobby1");
  }
}
