/*
 * The player's account as kept on the device: the local twin of ServerData.User, saved whole in
 * the secure format as "LocalUser". Each part counts its own changes since the last server save.
 */
using System;
using System.Collections.Generic;

namespace ParseModule.LocalData
{
    [Serializable]
    public class User
    {
        public string Username;
        public string Password;
        public string Email;
        public string SocialNetworkId;
        public string GameServiceId;
        public DateTime ModifiedAt;

        public Social Social;
        public GameState GameState;
        public Wallet Wallet;
        public Support Support;
        public Messages Messages;

        /// <summary>
        /// The changes made to the user's parts since the counts were last reset.
        /// </summary>
        public int FetchChangesCount()
        {
            return Social.Changes + GameState.Changes + Wallet.Changes + Support.Changes + Messages.Changes;
        }

        /// <summary>
        /// Marks every part as matching the server.
        /// </summary>
        public void ResetChangesCount()
        {
            Social.Changes = 0;
            GameState.Changes = 0;
            Wallet.Changes = 0;
            Support.Changes = 0;
            Messages.Changes = 0;
        }

        /// <summary>
        /// Takes the server's copy of the account into this one. The password and the messages stay
        /// as they are here, as ServerData.User.Populate leaves them on the server.
        /// </summary>
        /// <param name="serverUser">The user fetched from the server.</param>
        /// <returns>This user.</returns>
        public User Populate(ServerData.User serverUser)
        {
            Username = serverUser.Username;
            Email = serverUser.Email;
            SocialNetworkId = serverUser.SocialNetworkId;
            GameServiceId = serverUser.GameServiceId;
            ModifiedAt = serverUser.ModifiedAt;

            ServerData.Social serverSocial = serverUser.Social;
            Social.ReferralsSent = ToList(serverSocial.ReferralsSent);
            Social.ReferralsAccepted = ToList(serverSocial.ReferralsAccepted);
            Social.FacebookSignUpBonus = serverSocial.FacebookSignUpBonus;

            ServerData.GameState serverGameState = serverUser.GameState;
            GameState.RevealLocationBooster = serverGameState.RevealLocationBooster;
            GameState.Hints = serverGameState.Hints;
            GameState.Lives = serverGameState.Lives;
            GameState.MaxLives = serverGameState.MaxLives;
            GameState.SpinTokens = serverGameState.SpinTokens;
            GameState.MovesBoost = serverGameState.MovesBoost;
            GameState.Scores = ToNestedList(serverGameState.Scores);
            GameState.Stars = ToNestedList(serverGameState.Stars);
            GameState.Attempts = ToNestedList(serverGameState.Attempts);
            GameState.GateTimer = serverGameState.GateTimer;
            GameState.RoadblocksCompleted = serverGameState.RoadblocksCompleted;
            GameState.RbQuestsCompleted = serverGameState.RbQuestsCompleted;
            GameState.RbFriendIDs = ToList(serverGameState.RbFriendIDs);
            GameState.RbQuestCompletedTime = serverGameState.RbQuestCompletedTime;
            GameState.IntroducedAnimals = serverGameState.IntroducedAnimals;
            GameState.LastDailyChestIndex = serverGameState.LastDailyChestIndex;

            ServerData.Wallet serverWallet = serverUser.Wallet;
            Wallet.Currency = serverWallet.Currency;
            Wallet.FiatReceipts = ToList(serverWallet.FiatReceipts);
            Wallet.VirtualReceipts = ToList(serverWallet.VirtualReceipts);

            ServerData.Support serverSupport = serverUser.Support;
            Support.FailedPurchases = ToList(serverSupport.FailedPurchases);
            Support.FailedPings = serverSupport.FailedPings;
            Support.AveragePingTime = serverSupport.AveragePingTime;
            Support.Devices = ToList(serverSupport.Devices);

            ResetChangesCount();

            return this;
        }

        /// <summary>
        /// A copy of a server list; a field never set on the server comes back empty.
        /// </summary>
        private static List<T> ToList<T>(IList<T> serverList)
        {
            return serverList == null ? new List<T>() : new List<T>(serverList);
        }

        private static List<List<List<T>>> ToNestedList<T>(IList<IList<IList<T>>> serverNest)
        {
            return serverNest == null ? new List<List<List<T>>>() : Extensions.CastNestedILists(serverNest);
        }
    }
}
