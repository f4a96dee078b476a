/*
 * Record of one sale offer whose properties are set once through the constructor and read by
 * SaleManager; SkipToBuyPage defaults to false when not passed.
 */
using System;
using System.Collections.Generic;

public class Sale {
    /// <summary>
    /// SaleManager orders sales by ascending Priority and treats a zero Duration as never ending.
    /// It blocks a sale during Cooldown after its Duration, and rejects a sale whose discount is
    /// below the user's VIP credit bonus unless AddsToVIP is set.
    /// </summary>
    public Sale(string key,
                string titleGraphicOverride,
                int priority,
                float percentDiscount,
                List<IModuleDataObject> resourceGrantModules,
                List<Condition> conditions,
                TimeSpan duration,
                TimeSpan cooldown,
                TimeSpan lobbyDialogCooldown,
                bool addsToVIP,
                bool skipToBuyPage = false) {
        Key = key;
        Priority = priority;
        TitleGraphicOverride = titleGraphicOverride;
        Conditions = conditions;
        PercentageDiscount = percentDiscount;
        ResourceGrantModules = resourceGrantModules;
        Duration = duration;
        Cooldown = cooldown;
        LobbyDialogCooldown = lobbyDialogCooldown;
        AddsToVIP = addsToVIP;
        SkipToBuyPage = skipToBuyPage;
    }

    public string Key { get; private set; }

    public int Priority { get; private set; }

    public string TitleGraphicOverride { get; private set; }

    public float PercentageDiscount { get; private set; }

    public List<IModuleDataObject> ResourceGrantModules { get; private set; }

    public List<Condition> Conditions { get; private set; }

    public TimeSpan Duration { get; private set; }

    public TimeSpan Cooldown { get; private set; }

    public TimeSpan LobbyDialogCooldown { get; private set; }

    public bool SkipToBuyPage { get; private set; }

    public bool AddsToVIP { get; private set; }

}
