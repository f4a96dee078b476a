/*
 * A loading-scene component that loads a slot machine's asset bundle and then the machine scene
 * inside it. Start reads the scene's LoadTarget, adjusts cameras and dialogs, and unloads any
 * bundle kept from the previous machine. It then runs LoadSceneWithFallbacks, which makes up to
 * three download attempts when a bundle is needed from the server. Progress fills its first half
 * while the bundle loads and its second half while the scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Engine;
using Newtonsoft.Json;

/*  Takes care of loading the slot assetBundle then the slot machine
 * 
 *  Fallbacks are, local (if androop then apk) -> remote -> lobby
 * 
 */
public class SlotLoader : MonoBehaviour
{
    public LoadingBar Progress;
    public Camera LoadCam;

    // Used to retrieve the launched bundle.  
    public static AssetBundleLoader LatestLoader = null;
    /// <summary>
    /// The machine being loaded, passed to ChallengeManager once its scene is in.
    /// </summary>
    public static string LatestMachine = null;
    
    public GameObject ReelPrefab;

    IEnumerator Start ()
    {
        StatsManager.Instance.QuickEvent("MachineLoad_Started");

        UILogic ui = FindObjectOfType<UILogic>();
        if (ui != null)
        {
            // allows notification to show through the load camera
            ui.DialogManager.CloseForTransition();
        }

        if (LoadCam != null) {
            LoadCam.transparencySortMode = TransparencySortMode.Orthographic;
        }

        UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));
        if (UI != null) {
            UI.Camera.clearFlags = CameraClearFlags.SolidColor;
        }

        LoadTarget target = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
        if (target == null)
        {
            StatsManager.Instance.QuickEvent("MachineLoad_CouldNotFindTarget");
            SceneManager.LoadScene("LobbyLoader");
            yield break;
        }
        
        Progress.Value = 0;
        // Machines whose name contains Hourly load without the ad hook.
        if (! target.MachineName.Contains("Hourly"))
        {
            AdManager.Instance.TriggerAdHook("slot_machine_load");
        }

        LatestMachine = target.MachineName;

        // Any LoadType other than exactly Local counts as remote.
        bool remote = target.LoadType != "Local";
        StatsManager.Instance.FTUEMilestone("ftue_load_" + target.MachineName);

        // Unloads the previous machine's bundle and everything loaded from it; clearing the
        // reference also lets the null check in LoadSceneWithFallbacks detect a failed load.
        if (LatestLoader != null)
        {
            LatestLoader.Cleanup();
            LatestLoader = null;
        }

        yield return StartCoroutine(LoadSceneWithFallbacks(target.MachineName, remote));
    }

    private IEnumerator LoadSceneWithFallbacks(string machineName, bool remote)
    {      
        System.GC.Collect();
        bool attemptRemote = true;
        if (!remote)
        {
            // Reads the bundle from streamingAssetsPath using the machine name as the file name; a
            // null result leaves attemptRemote set, so the download path runs.
            AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/" + machineName);
            while (!assetBundleRequest.isDone)
            {
                Progress.Value = assetBundleRequest.progress * .5f;
                yield return null;
            }

            if (assetBundleRequest.assetBundle != null)
            {
                LatestLoader = new AssetBundleLoader() { Bundle = assetBundleRequest.assetBundle };
                attemptRemote = false;
            }
        }
        
        if(attemptRemote) {
            string url = AssetBundleManager.GetMachineBundleUrl(machineName);
            uint version = AssetBundleManager.GetMachineBundleVersion(machineName);

            int attempts = 0;
            // A success breaks before attempts is incremented; a failure or missing bundle
            // disposes the request and tries again.
            while (attempts < 3)
            {
                using (var request = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(url, version, 0))
                {
                    request.disposeDownloadHandlerOnDispose = true;
                    // Not yielded on: the loop below polls instead, so it can update the bar each
                    // frame and stop early on an error.
                    request.Send();
                    while (!request.isDone && !request.isError)
                    {
                        Progress.Value = request.downloadProgress * .5f;
                        yield return null;
                    }
                    
                    if (request.IsSuccessfulRequest()) 
                    {
                        UnityEngine.Networking.DownloadHandlerAssetBundle handler = request.downloadHandler as UnityEngine.Networking.DownloadHandlerAssetBundle;
                        if (handler != null && handler.assetBundle != null)
                        {
                            LatestLoader = new AssetBundleLoader() { Bundle= handler.assetBundle };
                            break;
                        }
                    }
                }

                ++attempts;
            }
        }
        
        if (LatestLoader == null)
        {
            SceneManager.LoadScene("LobbyLoader");
            yield break;
        }

        StatsManager.Instance.QuickEvent("MachineLoad_Completing");
        // The scene can be loaded by name only because the bundle holding it is loaded; null is
        // handled as the bundle lacking that scene.
        AsyncOperation sceneLoader = SceneManager.LoadSceneAsync(machineName);     
        if (sceneLoader == null)
        {
            Debug.LogError("Found assetBundle but it didnt contain the machine scene. Did you make sure the bundle name matches the filename in bundles.bytes?");
            SceneManager.LoadScene("LobbyLoader");
            yield break;
        }
    
        while (!sceneLoader.isDone)
        {
            // Scene loading fills 0.5 to 1; progress 0.9 shows 0.95.
            Progress.Value = 0.5f + (sceneLoader.progress * .5f);
            yield return null;
        }

        ChallengeManager.Instance.OnEnterMachine(LatestMachine);
        StatsManager.Instance.QuickEvent("MachineLoad_Instantiated");
    }
}
