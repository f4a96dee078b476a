/*
 * A pachinko bonus screen, set up with the bet and ball count, that reports each reward and its
 * completion.
 */
using System;

namespace Engine
{
    public interface IPachinkoBonusView
    {
        event Action<PachinkoReward> OnReward;

        event Action OnComplete;

        void Init(double curBetAmount, int ballCount);

        void UpdateBallText();

        void Reset();
    }
}
