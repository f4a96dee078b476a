using System;
using Engine;
using UnityEngine;

public class PushData {

    public PushData(string id, bool isActive, string rewardType, int rewardAmount, DateTime startsAt, DateTime expiresAt, int experimentVariant, string platform, string targetVersion) {
        ID = id;
        IsActive = isActive;
        Reward = !string.IsNullOrEmpty(rewardType) && rewardAmount > 0
            ? new Resource() {
                Name = rewardType,
                Count = rewardAmount
            }
            : null;
        StartsAt = startsAt;
        ExpiresAt = expiresAt;
        ExperimentVariant = experimentVariant;
        Platform = platform;
        TargetVersion = targetVersion;
    }
    public string ID { get; private set; }
    public bool IsActive { get; private set; }
    public Resource Reward { get; private set; }
    public DateTime StartsAt { get; private set; }
    public DateTime ExpiresAt { get; private set; }
    public int ExperimentVariant { get; private set; }
    public string Platform { get; private set; }
    public string TargetVersion { get; private set; }

    public const string FLAG_PREFIX = "CollectedPush_";
    public bool IsUserEligible(User user) {
        var platform = 
            #if UNITY_IOS
            "ios";
            #else
            "android";
            #endif

        DateTime now = DateTime.UtcNow;
        return IsActive &&
            StartsAt < now &&
            ExpiresAt > now &&
            (ExperimentVariant < 0 || ExperimentVariant == UserManager.Instance.GetExperiment(PushHandler.PUSH_EXPERIMENT)) &&
            (string.IsNullOrEmpty(Platform) || Platform.ToLower() == platform) &&
            (string.IsNullOrEmpty(TargetVersion) || TargetVersion == PlatformConstants.GAME_VERSION) &&
            !user.HasFlag(FLAG_PREFIX + ID);
    }
}
