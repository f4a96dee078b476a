/*
 * A pick bonus screen that is given the won and unwon prizes to reveal.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public interface IPickRandomBonusView
    {
        event Action OnComplete;

        void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings);

        void Reset();
    }
}
