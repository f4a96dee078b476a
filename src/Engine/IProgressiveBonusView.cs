/*
 * A progressive bonus screen that is given won and unwon prizes, shows credit updates and signals
 * completion.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public interface IProgressiveBonusView
    {
        event Action OnComplete;

        void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings);

        void UpdateCredits(double amount);

        void Reset();
    }
}
