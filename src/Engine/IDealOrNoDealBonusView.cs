/*
 * A deal-or-no-deal bonus screen. It raises begin, take, pass and complete events, and is given
 * the offer range, the current offer, the tries left and the final amount.
 */
using System;

namespace Engine
{
    public interface IDealOrNoDealBonusView
    {
        event Action OnTakeDeal;

        event Action OnPassDeal;

        event Action OnBegin;

        event Action OnComplete;

        void SetOfferInfo(double low, double high, int tries);

        void SetCurrentOffer(double value, int tries);

        void UpdateTries(int tries);

        void CompleteBonus(double amount);

        void Reset();
    }
}
