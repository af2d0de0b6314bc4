/*
 * Exposes the local user's wallet through static members. Setting Currency raises
 * CurrencyUpdatedEvent with the stored amount, and each added receipt is counted in the wallet's
 * Changes field.
 */
using UnityEngine;
using ParseModule.LocalData;

namespace ParseModule
{
	public static class WalletController
	{

        public delegate void CurrencyUpdate( int newCurrency );
        public static event CurrencyUpdate CurrencyUpdatedEvent;

        public static Wallet Wallet
        {
            get { return UserController.LocalUser.Wallet; }
        }

        public static int Currency
        {
            get { return Wallet.Currency; }
            set
            {
                // Subscribers receive the value read back from the wallet after the store.
                Wallet.Currency = value;
                if ( CurrencyUpdatedEvent != null )
                { CurrencyUpdatedEvent.Invoke( Wallet.Currency ); }
            }
        }

        public static void AddFiatReceipt( string receipt )
        {
            Wallet.FiatReceipts.Add( receipt );
            Wallet.Changes++;
        }

        public static void AddVirtualReceipt( string receipt )
        {
            Wallet.VirtualReceipts.Add( receipt );
            Wallet.Changes++;
        }

    }

}
