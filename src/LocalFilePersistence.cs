using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Engine;
using UnityEngine;
using Newtonsoft.Json;
using Serialization;

/// <summary>
/// Saves the User on a background thread to three rotating local files. Every 100 writes it copies
/// the current slot to a backup file. It also keeps a small credits/experience file that is used to
/// patch loaded users.
/// </summary>
public class LocalFilePersistence : IPersistence
{
    /// <summary>
    /// Order matters: GetSaveFile indexes this list by saveCycle, and loads read the whole set.
    /// </summary>
    public static List<string> DATA_FILES = new List<string>() {"User4.dat", "User5.dat", "User6.dat"};
    public static string BACKUP_DATA_FILE = "Backup.dat";
    public static string MINI_DATA_FILE = "Mini.dat";
    public static string DataPath = string.Empty;

    private int saveCount = 0;
    private int saveFailReports = 0;
    private int saveSuccessReports = 0;
    private int saveRecoveredReports = 0;
    private int failCommits = 0;
    private int saveCycle = 0;
    private bool lastSaveWasFailure = false;

    // Thread saving logic.
    private Thread SaveThread;
    private object SaveLock;
    private User UserToSave;
    private Action SaveCompleteAction;
    private Exception LastSaveError;
    private bool SendStats = false;

    /// <summary>
    /// Resolves DataPath once. When Unity's persistent path is empty, it falls back to the files
    /// directory of the current Android activity.
    /// </summary>
    static LocalFilePersistence()
    {
        UnitySerializer.Verbose = true;

        DataPath = Application.persistentDataPath;
        if (String.IsNullOrEmpty(DataPath))
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject file = ajo.Call<AndroidJavaObject>("getFilesDir");
            DataPath = file.Call<string>("getAbsolutePath");
        }
    }

    /// <summary>
    /// Integer Random.Range excludes 10, so about one instance in ten sends stats unless the
    /// experiment overrides it. SaveLock and the save thread exist only after the queued action
    /// runs, and SaveUser needs the lock.
    /// </summary>
    public LocalFilePersistence()
    {
        // Make sure we don't send too many stats on busy finishers. Defer to overrides since this should be a temporary feature.
        SendStats = UnityEngine.Random.Range(0, 10) == 1;

        UnityRunner.QueueActionStatic(() => {
            SaveLock = new object();
            SaveThread = new Thread(SaveThreadLogic);
            SaveThread.Start();
        });
    }

    private bool ShouldSendStats()
    {
        return SendStats || UserManager.Instance.GetExperiment("DisableBlobStatsThrottle") == 1;
    }

    /// <summary>
    /// Polls once a second, with no exit. Only the latest queued user is written. Requests that
    /// arrive in between replace each other, so only the newest one's callback runs.
    /// </summary>
    public void SaveThreadLogic()
    {
        while (true)
        {
            Thread.Sleep(1000);
            User userToSave = null;
            Action onComplete = null;
            // Take the pending user and callback under the lock so that SaveUser can queue the
            // next one while this one is written.
            lock (SaveLock) {
                userToSave = UserToSave;
                UserToSave = null;
                onComplete = SaveCompleteAction;
                SaveCompleteAction = null;
            }

            if (userToSave != null)
            {
                // TRYING CYCLING SAVE FILE LOCATIONS
                bool saveSuccess = false;
                try {
                    // The slot advances before the write, so the cycle runs 1, 2, 0. A failed
                    // write still advances it.
                    saveCycle = (++saveCycle) % 3;
                    UnitySerializer.SerializeToFile(userToSave, GetSaveFile(userToSave));
                    saveCount++;

                    // After 100 successful writes, each write tries a backup. The counter resets
                    // when a backup succeeds, or after 151 writes if backups keep failing.
                    if (saveCount > 100)
                    {
                        if (BackupSave(userToSave))
                        {
                            saveCount = 0;
                        }
                        else if (saveCount > 150) // Backup keeps failing, start counting again
                        {
                            saveCount = 0;
                        }
                    }

                    // A throw from the mini write marks the whole save as failed, even though the
                    // main file was written.
                    MiniSave(userToSave);
                    saveSuccess = true;
                }
                catch (Exception e)
                {
                    lastSaveWasFailure = true;
                    // Only the first three failures on a stats-enabled instance set LastSaveError.
                    // The next SaveUser call logs and reports it.
                    if (ShouldSendStats() && saveFailReports < 3)
                    {
                        saveFailReports++;
                        lock (SaveLock) { LastSaveError = e; }
                        int blobLength = JsonConvert.SerializeObject(userToSave).Length;
                        UnityRunner.QueueActionStatic(() => StatsManager.Instance.LogEvent("Blob_Save_Failed", new Dictionary<string, object>() { { "userObjectSize", blobLength }, { "saveCycle", saveCycle } }, false, 0, true));
                    }
                }

                // Send stats outside of try to avoid errors on this silly bit
                if (saveSuccess && ShouldSendStats() && saveSuccessReports < 3)
                {
                    saveSuccessReports++;
                    int blobLength = JsonConvert.SerializeObject(userToSave).Length;
                    UnityRunner.QueueActionStatic(() => StatsManager.Instance.LogEvent("Blob_Save_Succeeded", new Dictionary<string, object>() { { "userObjectSize", blobLength }, { "saveCycle", saveCycle } }, false, 0, true));
                }
                if (saveSuccess)
                {
                    // Reported only for the first success after one or more failures.
                    if (lastSaveWasFailure && ShouldSendStats() && saveRecoveredReports < 3)
                    {
                        saveRecoveredReports++;
                        int blobLength = JsonConvert.SerializeObject(userToSave).Length;
                        UnityRunner.QueueActionStatic(() => StatsManager.Instance.LogEvent("Blob_Save_Recovered", new Dictionary<string, object>() { { "userObjectSize", blobLength }, { "saveCycle", saveCycle } }, false, 0, true));
                    }
                    lastSaveWasFailure = false;
                }

                if (onComplete != null)
                {
                    // Runs on the main thread whether or not the write succeeded.
                    UnityRunner.QueueActionStatic(() => onComplete());
                }
            }
        }
    }

    /// <summary>
    /// A null user completes at once. Otherwise the ToSavableDeepCopy result replaces any pending
    /// user and callback, and the replaced callback is never invoked.
    /// </summary>
    public void SaveUser(User user, Action onComplete)
    {
        if (user == null)
        {
            if (onComplete != null)
                onComplete();
            return;
        }

        user.PrepForSave();
        lock (SaveLock)
        {
            UserToSave = user.ToSavableDeepCopy();
            SaveCompleteAction = onComplete;

            if (LastSaveError != null)
            {
                Debug.LogWarning("SaveUser exception: " + LastSaveError.ToString());
                Bugsnag.Notify(LastSaveError, "SaveUser");
                LastSaveError = null;
            }
        }
    }

    public void LoadUser(Action<User> onComplete)
    {
        User user = null;
        // The save procedure has been changed. We make a "mini" save of important data, so that if something goes
        // wrong with the save file we can at least restore some of the user-level inforamation. First we attempt
        // to Deserialize from the set of saves, and if this fails we'll try to load from the OLD save location
        // (to avoid stranding anyone), and finally if that fails we attempt to load from the Backup file.
        // If the backup fails then we fail with an exception, which will cause that player's data to be perma-lost,
        // but this shouldn't be very common if this logic works as intended.
        try
        {
            // An exception thrown by onComplete is caught like a load failure, so a later step may
            // call onComplete again.
            user = UnitySerializer.DeserializeFromFiles<User>(DATA_FILES);
            MiniLoad(user);
            onComplete(user);
            return;
        }
        catch (Exception e)
        {
            Debug.LogError("LoadUser internal exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Failed", true);
        }
        // Do filesystem backcompat retry in this loadUser, since we may be running into a cross-startup thing
        try
        {
            user = UnitySerializer.DeserializeFromFiles<User>(DATA_FILES);
            MiniLoad(user);
            onComplete(user);
            return;
        }
        catch (Exception e)
        {
            Debug.LogError("LoadUser retry internal exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Retry_Failed", true);
        }
        try
        {
            user = UnitySerializer.DeserializeFromFile<User>(BACKUP_DATA_FILE);
            // A null backup result falls through to the mini-only step without logging a failure.
            if (user != null)
            {
                // Success at the last-ditch recovery!
                StatsManager.Instance.QuickEvent("Blob_Load_Backup_Success", true);
                MiniLoad(user);
                onComplete(user);
                return;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("LoadUser backup exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Backup_Failed", true);
        }
        // Last attempt - wrap up a new User object and load in values from mini if all else fails
        try
        {
            // MiniLoad catches its own errors, so only the constructor or onComplete can reach
            // this catch.
            User partialUser = new User();
            MiniLoad(partialUser);
            onComplete(partialUser); // NOTE: This still won't trigger a backup restore, this will need separate logic to force it!!
            return;
        }
        catch (Exception e)
        {
            Debug.LogError("Miniload backup exception: " + e.ToString());
            StatsManager.Instance.QuickEvent("Blob_Load_Backup_Failed", true);
        }
        throw new Exception("User Load Failed");
    }

    /// <summary>
    /// A non-null user maps to the current rotation slot; null always maps to the first file.
    /// </summary>
    private string GetSaveFile(User user)
    {
        if (user != null)
        {
            return DATA_FILES[saveCycle];
        }
        else
        {
            return DATA_FILES[0];
        }
    }

    /// <summary>
    /// Overwrites the mini file on each save. MiniLoad accepts only exactly two comma-separated
    /// integer fields.
    /// </summary>
    private void MiniSave(User user)
    {
        if (user != null)
        {
            // Formatted like "credits,experience"
            string miniSave = "" + user.Credits + "," + user.Exp;
            File.WriteAllText(DataPath + "/" + MINI_DATA_FILE, miniSave);
        }
    }

    /// <summary>
    /// Returns true only when the current slot reads back as non-null and has been copied to the
    /// backup. Every other outcome increments failCommits, which is never reset.
    /// </summary>
    private bool BackupSave(User user)
    {
        string failType = string.Empty;
        try
        {
            // Only copy the current save file to the backup file if it can be read back
            string currentSaveFile = GetSaveFile(user);
            User current = UnitySerializer.DeserializeFromFile<User>(currentSaveFile);

            if (current != null)
            {
                UnitySerializer.CopySerializedFile(currentSaveFile, BACKUP_DATA_FILE);
                return true;
            }
            else
            {
                failType = "NullData";
                // If the current save file is null on a save attempt, that means we tried to load AND failed!
                // Therefore force-send stats, since this is an important failure in terms of stats about load rate.
                UnityRunner.QueueActionStatic(() => StatsManager.Instance.ForceUpload());
            }
        }
        catch (Exception) {
            failType = "Exception";
        }

        failCommits++;
        if (ShouldSendStats())
        {
            UnityRunner.QueueActionStatic(() => {
                Dictionary<string, object> eventData = new Dictionary<string, object>() { { "count", failCommits.ToString() } , { "failType", failType } };
                StatsManager.Instance.LogEvent("Blob_Backup_Save_Failed", eventData, false, 0, true);
            });
        }
        return false;
    }

    /// <summary>
    /// Compares the loaded user against the mini file and may raise Credits and Exp to match it.
    /// All errors are swallowed, leaving the user as loaded.
    /// </summary>
    private void MiniLoad(User user)
    {
        try
        {
            if(user != null && File.Exists(DataPath + "/" + MINI_DATA_FILE))
            {
                string miniSave = File.ReadAllText(DataPath + "/" + MINI_DATA_FILE);

                string[] valueSaves = miniSave.Split(',');
                // Any other field count skips both the mismatch report and the repair. Non-integer
                // text throws here and ends MiniLoad silently.
                if (valueSaves.Length == 2)
                {
                    double miniCredits = Convert.ToInt64(valueSaves[0]);
                    double miniExp = Convert.ToInt64(valueSaves[1]);
                    if(miniCredits != user.Credits || miniExp != user.Exp)
                    {
                        try {
                            Dictionary<string, object> eventData = new Dictionary<string, object>();
                            eventData.Add("hasCredits", user.Credits);
                            eventData.Add("expectedCredits", miniCredits);
                            eventData.Add("hasExp", user.Exp);
                            eventData.Add("expectedExp", miniExp);
                            StatsManager.Instance.LogEvent("MiniDataMismatch", eventData, false, 0, false);
                        } catch (Exception e) {
                            Debug.LogException(e);
                        }
                    }
                    // If miniexp is higher, it should be the most reliable one,
                    // so as a small failsafe we will recreate the miniexp data by
                    // the user data.
                    // BUT for this to work, we need to check if the miniexp is
                    // only a level behind, and only update if the delta is 
                    // between 0 and required level exp.
                    if(miniExp > user.Exp && user.Level.LevelNum < GameConfig.Instance.HighestLevel().LevelNum)
                    {
                        // Reached only when mini experience is higher and a next level exists.
                        // That next level's requirement bounds the gap.
                        Level levelAhead = GameConfig.Instance.Levels.Find(l => l.LevelNum == user.Level.LevelNum + 1);
                        double deltaToNextLevel = levelAhead.RequiredExp - user.Level.RequiredExp;
                        
                        double deltaToMiniExp = miniExp - user.Exp;
                        // Example: levels that need 1000 and 1500 give a bound of 500, so mini
                        // experience up to 499 ahead qualifies.
                        if(deltaToMiniExp < deltaToNextLevel)
                        {
                            // EXTREMELY IMPORTANT!
                            // since we do not have access to the miniExp during loads we cannot be sure this minicredit fix
                            // will not inflate users infinitely, so as a failsafe that prevents abuse we try to only let them
                            // be fixed if their current credits are within X0 normal credits distance from the mini point -
                            // with X being a low number that prevents different breaking of the game.

                            double creditsDeltaFromMini = miniCredits - user.Credits;
                            // I chose 1 000 000 (1M) as number for failsafe to not cover up any bugs - since communication order
                            // happens so that the save is made to the server and then the client gets locally done after, then
                            // theres no risk that local credits desync more than an OrientationLock bonus wheel spin, that can
                            // be a 50x on 20k bet which would be 1M credits. This should be a generous amount in case our communcation
                            // order implementation changes in the future. For any hack to take place, they need to isolate the
                            // server-client login sequence and environment, and also know when every packet is sent and in order
                            // without being disturbed, to hack between this communication. Not likely.
                            // A confused server could cause it to ignore the latest saves as well, but then we would know from
                            // other failure routines as well that something is wrong. In the case where this fixing routine
                            // actually handles a server-stored mini data situation, the client will be protected by this delta
                            // safety check. That means that the worst that can now happen is that the user client will store
                            // _false_ information about miniexp, and unlock levels on client side that _will_ sync back the next
                            // time a proper save is made, removing it, and they will experience a seemingly random discrepancy
                            // because of it, so they probably won't be able to identify it.
                            if (creditsDeltaFromMini < 1000000 && creditsDeltaFromMini > 0) // Within 1M credits and greater than current credits
                            {
                                // Reached only for a credit rise of 1 to 999,999, e.g. 2,000,000
                                // loaded against 2,400,000 in the mini file. Credits and Exp then
                                // change together.
                                user.Credits = miniCredits;
                                user.Exp = miniExp;
                                StatsManager.Instance.LogEvent("LoadFromMiniData", new Dictionary<string, object> { {"CreditDelta", creditsDeltaFromMini.ToString()} }, false, 0, false);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
