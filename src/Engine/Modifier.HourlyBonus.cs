namespace Engine
{
    /// <summary>
    /// This modifier changes the values of the hourly bonus CD and give credits
    /// 
    /// e.g.
    ///
    /// {
    ///     "Key":"HourlyBonus",
    ///     "CooldownMultiplier":1,
    ///     "CreditsMultiplier":1.05
    /// }
    public class HourlyBonusModifier: Modifier
    {
        /// <summary>
        /// Matches the "Key" value of the config entry shown in the summary above.
        /// </summary>
        public const string ConfigKey = "HourlyBonus";

        public double CooldownMultiplier;

        public double CreditsMultiplier;

        /// <summary>
        /// Both values are stored as given, with no range check.
        /// </summary>
        public HourlyBonusModifier(double cooldownMultiplier, double creditsMultiplier) : base()
        {
            CooldownMultiplier = cooldownMultiplier;
            CreditsMultiplier = creditsMultiplier;
        }

    }

}
