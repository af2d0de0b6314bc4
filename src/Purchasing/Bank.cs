/*
 * Exposes the player's gold as a view over WalletController.Currency and raises OnGoldUpdated with
 * the new balance after each change.
 */
using System;
using UnityEngine;
using ParseModule;

namespace Purchasing
{
    public static class Bank
    {
        public static event Action<int> OnGoldUpdated;

        public static int Gold { get { return WalletController.Currency; } private set { WalletController.Currency = value; } }

        public static bool DebitBalance(int amount)
        {
            // Refuses a debit that would go below zero: with 10 gold, debiting 15 returns false
            // and changes nothing.
            if (Gold - amount >= 0)
            {
                Gold -= amount;
                if (OnGoldUpdated != null) OnGoldUpdated(Gold);
                return true;
            }

            return false;
        }

        public static void CreditBalance(int amount)
        {
            Gold += amount;
            if (OnGoldUpdated != null) OnGoldUpdated(Gold);
        }
    }
}
