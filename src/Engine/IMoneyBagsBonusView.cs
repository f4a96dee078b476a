/*
 * A money-bags bonus screen. It raises begin, take, pass and complete events, and is given offers
 * with their prize, the tries left and the final amount.
 */
using System;

namespace Engine
{
    public interface IMoneyBagsBonusView
    {
        event Action OnTakeDeal;

        event Action OnPassDeal;

        event Action OnBegin;

        event Action OnComplete;

        void SetOfferInfo(int tries);

        void SetCurrentOffer(double value, int prize, int tries);

        void UpdateTries(int tries);

        void CompleteBonus(double amount);

        void Reset();
    }
}
