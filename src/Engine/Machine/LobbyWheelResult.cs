/*
 * The reward a lobby wheel spin landed on, and the credits that spin added.
 */
namespace Engine.Machine
{
    public class LobbyWheelResult
    {
        public LobbyWheelResult(WheelReward wheelReward, double creditGain)
        {
            WheelReward = wheelReward;
            CreditGain = creditGain;
        }

        public WheelReward WheelReward { get; private set; }
        public double CreditGain { get; private set; }
    }
}
