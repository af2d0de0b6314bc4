/*
 * Manages the local user's referral lists and Facebook sign-up bonus in the Social store. A
 * referral is added to ReferralsSent and is moved to ReferralsAccepted by ChangeReferralStatus.
 * The removal methods take either a single id or a list of ids. When something is saved, the
 * callback is handed to UserController.Save; when nothing is saved, it is called directly.
 */
#region
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace ParseModule {
    public static class SocialController {
        public static ParseModule.LocalData.Social Social {
            get { return UserController.LocalUser.Social; }
        }

        public static void AddNewReferral(string newReferral, Action callback = null) {
            // A referral already in the sent list is not added again, but the callback still runs.
            if (Social.ReferralsSent.Contains(newReferral)) {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                    Debug.Log("SocialController - AddNewReferral() : The FacebookID is already in the sent list!");
                }
                if (callback != null) callback();
            } else {
                Social.ReferralsSent.Add(newReferral);
                Social.Changes++;

                UserController.Save(callback);
            }
        }

        public static void ChangeReferralStatus(string referral, Action callback = null) {
            if (Social.ReferralsSent.Contains(referral)) {
                // Take the referral out of the "sent list"
                Social.ReferralsSent.Remove(referral);
                // The accepted list is appended to without a duplicate check. For example, an id
                // that is added, accepted, added again and accepted again appears twice.
                Social.ReferralsAccepted.Add(referral);
                Social.Changes++;

                UserController.Save(callback);
            } else {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                    Debug.Log("SocialController - ChangeReferralStatus() : The FacebookID is not in the sent list!");
                }
                if (callback != null) callback();
            }
        }

        public static bool CheckReferral(string referral) {
            return Social.ReferralsSent.Contains(referral);
        }

        public static void RemoveAcceptedReferral(string referral = null, List<string> referrals = null,
            Action callback = null) {
            // When only one referral is present //
            if (referral != null && Social.ReferralsAccepted.Contains(referral)) {
                Social.ReferralsAccepted.Remove(referral);
                UserController.Save(callback);
            }
            // When there are multiple referrals sent over //
            else if (referrals != null) {
                // Ids not present are skipped. Save runs even when none of the ids were found.
                for (int i = 0; i < referrals.Count; i++) {
                    if (Social.ReferralsAccepted.Contains(referrals[i])) {
                        Social.ReferralsAccepted.Remove(referrals[i]);
                    }
                }
                UserController.Save(callback);
            } else {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                    Debug.Log("SocialController - RemoveSentReferral() : The FacebookID is not in the accepted list!");
                }
                if (callback != null) callback();
            }
        }

        public static void RemoveSentReferral(string referral = null, List<string> referrals = null,
            Action callback = null) {
            // When only one referral is present //
            if (referral != null && Social.ReferralsSent.Contains(referral)) {
                Social.ReferralsSent.Remove(referral);
                UserController.Save(callback);
            }
            // When there are multiple referrals sent over //
            else if (referrals != null) {
                for (int i = 0; i < referrals.Count; i++) {
                    if (Social.ReferralsSent.Contains(referrals[i])) {
                        Social.ReferralsSent.Remove(referrals[i]);
                    }
                }
                UserController.Save(callback);
            } else {
                if (Log.Validate(Log.Type.Server, Log.Verbosity.Info)) {
                    Debug.Log("SocialController - RemoveSentReferral() : The FacebookID is not in the sent list!");
                }
                if (callback != null) callback();
            }
        }

        /// <summary>
        /// Zero means the bonus has not been claimed. Setting it to 1 before paying out keeps
        /// repeat calls from granting the currency twice.
        /// </summary>
        public static void FacebookSignUpBonus(Action callback = null) {
            if (Social.FacebookSignUpBonus == 0) {
                Social.FacebookSignUpBonus = 1;
                UserController.LocalUser.Wallet.Currency += Constants.FACEBOOK_CURRENCY_BONUS;
                AchievementTriggers.UnlockConnected();
            }
            // Save runs whether or not the bonus was granted on this call.
            UserController.Save(callback, true, true);
        }
    }
}
