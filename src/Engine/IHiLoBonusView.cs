/*
 * The hi-lo bonus screen. It raises the player's guess, display and completion events, and is
 * given the win table, each card value, the guess results, the step reached, the button states and
 * the final amount.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public interface IHiLoBonusView
    {
        event Action OnComplete;

        event Action OnDisplayCompleted;

        event Action<HiLoChoice> OnHiLoChoice;

        void Init(List<double> winTable);

        void Reset();

        void DisplayValue(int value, bool initial, bool success);

        void ShowResult(bool success);

        void HideResult();

        void GameOver(double amount);

        void UpdateRewards(int pos);

        void SetButtonState(bool higher, bool lower, bool highSelected, bool lowSelected);
    }
}
