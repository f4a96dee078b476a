/*
 * A high-roller entry: its id, a credit amount and its unlock key.
 */
namespace Engine
{
    public class HighRollerConfig
    {
        public string Id { get; set; }
        public double CreditAmount { get; set; }

        public string GetUnlockKey()
        {
            // Example: Id "A" gives "HighRollerUnlocked_A".
            return "HighRollerUnlocked_" + Id;
        }
    }
}
