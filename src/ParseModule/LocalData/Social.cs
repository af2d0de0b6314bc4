/*
 * The local twin of ServerData.Social: the friends invited and the invitations accepted, and
 * whether the Facebook sign-up bonus has been given.
 */
using System;
using System.Collections.Generic;

namespace ParseModule.LocalData
{
    [Serializable]
    public class Social
    {
        public List<string> ReferralsSent;
        public List<string> ReferralsAccepted;
        public int FacebookSignUpBonus;

        /// <summary>
        /// Changes made since the last server save.
        /// </summary>
        public int Changes;
    }
}
