/*
 * A bonus screen that can be reset, shows the final amount and signals completion.
 */
using System;

namespace Engine
{
    public interface IBonusView
    {
        event Action OnComplete;

        void Reset();

        void GameOver(double amount);
    }
}
