/*
 * Defines the Parse-backed records for a player and the objects linked to it, plus a record type
 * for virtual products. Every property reads and writes through GetProperty and SetProperty with
 * its own property name as the key, and the ParseFieldName attribute gives the column stored on
 * the server. The Populate methods copy a local data model into these records: User.Populate fills
 * its own fields and then fills, or first creates, the nested Social, GameState, Wallet and
 * Support objects, and the Populate methods shown here return this so the result can be assigned
 * straight back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;



namespace ParseModule.ServerData
{
    /// <summary>
    /// Registered under Parse's built-in user class, so it inherits Username, Password and Email
    /// from ParseUser and adds the game-specific columns below.
    /// </summary>
    [ParseClassName("_User")]
    public class User: ParseUser
    {
        [ParseFieldName("socialNetworkId")]
        public string SocialNetworkId
        {
            get { return GetProperty<string>("SocialNetworkId"); }
            set { SetProperty<string>(value, "SocialNetworkId"); }
        }


        [ParseFieldName("gameServiceId")]
        public string GameServiceId
        {
            get { return GetProperty<string>("GameServiceId"); }
            set { SetProperty<string>(value, "GameServiceId"); }
        }

        /// <summary>
        /// Not written by Populate; it keeps whatever value the object already holds.
        /// </summary>
        [ParseFieldName("modifiedAt")]
        public DateTime ModifiedAt
        {
            get { return GetProperty<DateTime>("ModifiedAt"); }
            set { SetProperty<DateTime>(value, "ModifiedAt"); }
        }

        [ParseFieldName("social")]
        public Social Social
        {
            get { return GetProperty<Social>("Social"); }
            set { SetProperty<Social>(value, "Social"); }
        }

        [ParseFieldName("gameState")]
        public GameState GameState
        {
            get { return GetProperty<GameState>("GameState"); }
            set { SetProperty<GameState>(value, "GameState"); }
        }

        [ParseFieldName("wallet")]
        public Wallet Wallet
        {
            get { return GetProperty<Wallet>("Wallet"); }
            set { SetProperty<Wallet>(value, "Wallet"); }
        }


        /// <summary>
        /// Also left untouched by Populate, unlike the other nested objects.
        /// </summary>
        [ParseFieldName("messages")]
        public Messages Messages
        {
            get { return GetProperty<Messages>("Messages"); }
            set { SetProperty<Messages>(value, "Messages"); }
        }


        [ParseFieldName("support")]
        public Support Support
        {
            get { return GetProperty<Support>("Support"); }
            set { SetProperty<Support>(value, "Support"); }
        }

        /// <summary>
        /// Requires localUser and each of its nested parts to be non-null, because their members
        /// are read directly without checks. For each nested object the existing linked instance is
        /// reused when present and a new one is made only when the property is null, so repeated
        /// calls update the same nested objects instead of attaching fresh ones.
        /// </summary>
        public User Populate(LocalData.User localUser)
        {
            Username = localUser.Username;
            Password = localUser.Password;
            Email = localUser.Email;
            SocialNetworkId = localUser.SocialNetworkId;
            GameServiceId = localUser.GameServiceId;
            // Example: if Social is null, a new Social is created, filled from localUser.Social
            // and assigned; if it exists, that same object is filled and assigned back.
            Social = (Social ?? new Social()).Populate(localUser.Social);
            GameState = (GameState ?? new GameState()).Populate(localUser.GameState);
            Wallet = (Wallet ?? new Wallet()).Populate(localUser.Wallet);
            Support = (Support ?? new Support()).Populate(localUser.Support);

            return this;
        }
    }

    /// <summary>
    /// Holds referral id lists and a sign-up bonus value, filled from the local Social model.
    /// </summary>
    [ParseClassName("Social")]
    public  class Social : ParseObject
    {
        [ParseFieldName("referralsSent")]
        public IList<string> ReferralsSent
        {
            get { return GetProperty<IList<string>>("ReferralsSent"); }
            set { SetProperty<IList<string>>(value, "ReferralsSent"); }
        }

        [ParseFieldName("referralsAccepted")]
        public IList<string> ReferralsAccepted
        {
            get { return GetProperty<IList<string>>("ReferralsAccepted"); }
            set { SetProperty<IList<string>>(value, "ReferralsAccepted"); }
        }

        [ParseFieldName("facebookSignUpBonus")]
        public int FacebookSignUpBonus
        {
            get { return GetProperty<int>("FacebookSignUpBonus"); }
            set { SetProperty<int>(value, "FacebookSignUpBonus"); }
        }

        /// <summary>
        /// Overwrites all three fields with the local values and returns this, so User.Populate can
        /// assign the result straight back to its Social property.
        /// </summary>
        public Social Populate(LocalData.Social localSocial)
        {
            ReferralsSent = localSocial.ReferralsSent;
            ReferralsAccepted = localSocial.ReferralsAccepted;
            FacebookSignUpBonus = localSocial.FacebookSignUpBonus;

            return this;
        }
    }

    /// <summary>
    /// Groups failed purchase entries, ping counters and a device list under one object linked from
    /// User.
    /// </summary>
    [ParseClassName("Support")]
    public class Support : ParseObject
    {
        [ParseFieldName("failedPurchases")]
        public IList<string> FailedPurchases
        {
            get { return GetProperty<IList<string>>("FailedPurchases"); }
            set { SetProperty<IList<string>>(value, "FailedPurchases"); }
        }
        [ParseFieldName("failedPings")]
        public int FailedPings
        {
            get { return GetProperty<int>("FailedPings"); }
            set { SetProperty<int>(value, "FailedPings"); }
        }
        [ParseFieldName("averagePingTime")]
        public float AveragePingTime
        {
            get { return GetProperty<float>("AveragePingTime"); }
            set { SetProperty<float>(value, "AveragePingTime"); }
        }
        [ParseFieldName("devices")]
        public IList<string> Devices
        {
            get { return GetProperty<IList<string>>("Devices"); }
            set { SetProperty<IList<string>>(value, "Devices"); }
        }

        public Support Populate(LocalData.Support localSupport)
        {
            FailedPurchases = localSupport.FailedPurchases;
            FailedPings = localSupport.FailedPings;
            AveragePingTime = localSupport.AveragePingTime;
            Devices = localSupport.Devices;

            return this;
        }



    }

    /// <summary>
    /// Stored in the Parse class "VirtualProducts"; unlike User's nested objects it has no Populate
    /// method and is read and written field by field.
    /// </summary>
    [ParseClassName("VirtualProducts")]
    public class VirtualProduct : ParseObject
    {

        [ParseFieldName("productId")]
        public string ProductId
        {
            get { return GetProperty<string>("ProductId"); }
            set { SetProperty<string>(value, "ProductId"); }
        }

        [ParseFieldName("price")]
        public int Price
        {
            get { return GetProperty<int>("Price"); }
            set { SetProperty<int>(value, "Price"); }
        }

        [ParseFieldName("name")]
        public string Name
        {
            get { return GetProperty<string>("Name"); }
            set { SetProperty<string>(value, "Name"); }
        }

        [ParseFieldName("displayType")]
        public string DisplayType
        {
            get { return GetProperty<string>("DisplayType"); }
            set { SetProperty<string>(value, "DisplayType"); }
        }

        [ParseFieldName("store")]
        public string Store
        {
            get { return GetProperty<string>("Store"); }
            set { SetProperty<string>(value, "Store"); }
        }

        [ParseFieldName("order")]
        public int Order
        {
            get { return GetProperty<int>("Order"); }
            set { SetProperty<int>(value, "Order"); }
        }
    }

    /// <summary>
    /// Stores the currency balance together with receipt lists for real-money and virtual
    /// purchases.
    /// </summary>
    [ParseClassName("Wallet")]
    public class Wallet : ParseObject
    {
        [ParseFieldName("currency")]
        public int Currency
        {
            get { return GetProperty<int>("Currency"); }
            set { SetProperty<int>(value, "Currency"); }
        }

        [ParseFieldName("fiatReceipts")]
        public IList<string> FiatReceipts
        {
            get { return GetProperty<IList<string>>("FiatReceipts"); }
            set { SetProperty<IList<string>>(value, "FiatReceipts"); }
        }

        [ParseFieldName("virtualReceipts")]
        public IList<string> VirtualReceipts
        {
            get { return GetProperty<IList<string>>("VirtualReceipts"); }
            set { SetProperty<IList<string>>(value, "VirtualReceipts"); }
        }

        /// <summary>
        /// Replaces the balance and both receipt lists with the local values; nothing is merged.
        /// </summary>
        public Wallet Populate(LocalData.Wallet localWallet)
        {
            Currency = localWallet.Currency;
            FiatReceipts = localWallet.FiatReceipts;
            VirtualReceipts = localWallet.VirtualReceipts;

            return this;
        }
    }
}
