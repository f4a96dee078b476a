/*
 * Loads cached ids, the config version, network data, email addresses and experiments from a JSON
 * file in the persistent data path. Each Update call rewrites the whole file. Read and write
 * failures only log a warning, so a missing or unreadable file leaves an empty CacheData. The
 * Update methods store copies of the lists, dictionary and network data they are given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Talvirio.Api
{
    // What the network told this device last time, kept in a JSON file so that the next start has it before any answer.
    public class LocalFileCache
    {
        public const string FileName = "TalvirioCache.json";

        public class CacheData
        {
            public string RocketId { get; set; }
            public string InstallationId { get; set; }
            public int ConfigVersion { get; set; }
            public NetworkGameData NetworkData { get; set; }
            public List<string> EmailAddresses { get; set; }
            public Dictionary<string, int> NetworkExperiments { get; set; }
        }

        public LocalFileCache()
        {
            Data = new CacheData();
            try
            {
                if (File.Exists(FilePath))
                {
                    // A file that holds the JSON null literal deserializes to null, so the empty
                    // default is kept.
                    Data = JsonConvert.DeserializeObject<CacheData>(File.ReadAllText(FilePath)) ?? Data;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not read " + FilePath + ": " + e.Message);
            }
        }

        public CacheData Data { get; private set; }

        private static string FilePath
        {
            // Recomputed on each access from Application.persistentDataPath.
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public void UpdateRocketId(string rocketId)
        {
            Data.RocketId = rocketId;
            Save();
        }

        public void UpdateInstallationId(string installationId)
        {
            Data.InstallationId = installationId;
            Save();
        }

        public void UpdateConfigVersion(int version)
        {
            Data.ConfigVersion = version;
            Save();
        }

        public void UpdateNetworkData(NetworkGameData networkData)
        {
            // Stored as a copy so that later changes to the caller's object do not alter the
            // cache; passing null clears the entry.
            Data.NetworkData = networkData == null ? null : NetworkGameData.Copy(networkData);
            Save();
        }

        public void UpdateEmailAddresses(List<string> emailAddresses)
        {
            Data.EmailAddresses = emailAddresses == null ? null : new List<string>(emailAddresses);
            Save();
        }

        public void UpdateExperiments(Dictionary<string, int> experiments)
        {
            Data.NetworkExperiments = experiments == null ? null : new Dictionary<string, int>(experiments);
            Save();
        }

        private void Save()
        {
            try
            {
                // Serializes all of Data, so every Update call costs a full file write.
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not write " + FilePath + ": " + e.Message);
            }
        }
    }
}
