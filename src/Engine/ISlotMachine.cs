namespace Engine
{
    // A machine the player spins: the reel machines, and the bonus machines that the reels hand on to (these have no reels, so no SlotConfig).
    public interface ISlotMachine
    {
        SlotConfig Config { get; }

        string GetBetResourceName();

        string GetMachineIdentifier()
        {
            return GetType().Name;
        }

        bool ShouldAutoSpinInTransition();

        T GetFeature<T>() where T : class
        {
            return null;
        }

        bool CanSpin(double betAmount, User user)
        {
            return user.GetResource(GetBetResourceName()).Count > 0;
        }

        Spin Spin(double betAmount, User user, SpinOptions options);
    }
}
