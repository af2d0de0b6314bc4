/*
 * Defines the product hierarchy the store sells. Product carries identity, currency and the Apply
 * hook that grants the purchase; StoreProduct adds a display price, badge and sort order;
 * AcornProduct credits acorns through Bank, while the BoosterProduct subclasses grant hints, spin
 * tokens, lives, moves or a roadblock unlock through game-state calls. Display names come from the
 * I2 localization lookup, with keys built from the product name.
 */
using UnityEngine;

namespace Purchasing
{
    public abstract class Product
    {
        public string id;
        public string name;
        public bool isConsumable;
        public Currency currency;

        public abstract void Apply();

        public abstract string GetPrice();

        /// <summary>
        /// By default name is treated as a localization key.
        /// </summary>
        public virtual string GetDisplayName()
        {
            return I2.Loc.ScriptLocalization.Get(name);
        }

        public virtual string GetProductName()
        {
            return GetDisplayName();
        }

        /// <summary>
        /// Only MovedPercentProduct overrides this; every other product reports not consumed.
        /// </summary>
        public virtual bool IsConsumed()
        {
            return false;
        }
    }

    /// <summary>
    /// price is the text shown to the player, not a number used for charging.
    /// </summary>
    public abstract class StoreProduct : Product
    {
        public string price;
        public ProductDisplayStatus displayStatus;
        public int order;

        public override string GetPrice()
        {
            return price;
        }
    }

    public class AcornProduct : StoreProduct
    {
        public int amount;

        public AcornProduct(string id, int amount, Currency currency, int order,
            ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
        {
            this.id = id;
            this.amount = amount;

            this.displayStatus = displayStatus;
            // The display name is the amount itself, e.g. 100 shows as "100", bypassing
            // localization in GetDisplayName.
            name = amount.ToString();

            this.currency = currency;

            // Ad-funded packs show a localized watch-ad label as their price; for other packs this
            // constructor leaves price unassigned.
            if (currency == Currency.Advertisment)
            {
                price = I2.Loc.ScriptLocalization.Get("GSTORE_WatchAd");
            }

            this.order = order;
            isConsumable = true;
        }

        public override string GetPrice()
        {
            return price;
        }

        /// <summary>
        /// Credits the pack amount to the gold balance, which also raises Bank.OnGoldUpdated.
        /// </summary>
        public override void Apply()
        {
            Bank.CreditBalance(amount);
        }

        public override string GetDisplayName()
        {
            return name;
        }

        public override string GetProductName()
        {
            // Example: amount 100 gives "100 " followed by the localized acorns word.
            return string.Format("{0} {1}", amount, I2.Loc.ScriptLocalization.Get("GLOBAL_Acorns"));
        }
    }

    public abstract class BoosterProduct : StoreProduct
    {
        /// <summary>
        /// The numeric price in virtual currency, kept alongside the inherited price text.
        /// </summary>
        public int virtualPrice;

        public BoosterProduct(string id, string name, int price, bool isConsumable, int order = -1, ProductDisplayStatus displayStatus = ProductDisplayStatus.None, Currency currency = Currency.Virtual)
        {
            this.id = id;
            this.displayStatus = displayStatus;
            this.name = name;
            this.order = order;
            this.virtualPrice = price;
            this.currency = currency;

            // For ad-funded boosters the shown price is the watch-ad label; otherwise it is the
            // number as text, so 50 shows as "50".
            this.price = currency == Currency.Advertisment ? I2.Loc.ScriptLocalization.Get("GSTORE_WatchAd") : price.ToString();
        }

        public override string GetDisplayName()
        {
            // The localization key is "BSTORE_" plus the name, e.g. name "Hints" looks up
            // "BSTORE_Hints".
            return I2.Loc.ScriptLocalization.Get(string.Format("BSTORE_{0}", name));
        }
    }

    public class HintsProduct : BoosterProduct
    {
        public int amount;

        public HintsProduct(string id, string name, int virtualPrice, int amount, int order, ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
            : base(id, name, virtualPrice, false, order, displayStatus, Currency.Virtual)
        {
            this.amount = amount;
        }

        public override string GetDisplayName()
        {
            // The localized text is used as a format string, with its {0} placeholder filled by
            // the amount.
            return string.Format(I2.Loc.ScriptLocalization.Get(string.Format("BSTORE_{0}", name)), amount);
        }

        public override void Apply()
        {
            Boosters.BuyBooster(new BoosterHints(), amount);
        }
    }

    public class SpinTokenProduct : BoosterProduct
    {
        public int amount;

        public SpinTokenProduct(string id, string name, int virtualPrice, int amount, int order, Currency currency, ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
            : base(id, name, virtualPrice, false, order, displayStatus, currency)
        {
            this.amount = amount;
        }

        public override string GetDisplayName()
        {
            return string.Format(I2.Loc.ScriptLocalization.Get(string.Format("BSTORE_{0}", name)), amount);
        }

        public override void Apply()
        {
            // Spin tokens are added to game state by amount; unlike hints they can be ad-funded,
            // depending on the currency passed in.
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.SpinToken, amount);
        }
    }
	
	
    public class RefillLivesProduct : BoosterProduct
    {
        public RefillLivesProduct(string id, string name, int virtualPrice, int order, ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
            : base(id, name, virtualPrice, false, order, displayStatus, Currency.Virtual)
        {
        }

        public override void Apply()
        {
            // Passes 0 as the amount, as this product carries no quantity.
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.RefillLives, 0);
        }
    }

    public class ExtraLivesProduct : BoosterProduct
    {
        public ExtraLivesProduct(string id, string name, int virtualPrice, int order, ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
            : base(id, name, virtualPrice, false, order, displayStatus, Currency.Virtual)
        {
        }

        public override void Apply()
        {
            // Grants two goods in sequence: the extra-lives good first, then a refill.
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.Extra3Lives, 0);
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.RefillLives, 0);
        }
    }

    public class UnlimitedLivesProduct : BoosterProduct
    {
        public UnlimitedLivesProduct(string id, string name, int virtualPrice, int order, ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
            : base(id, name, virtualPrice, false, order, displayStatus, Currency.Virtual)
        {
        }

        public override void Apply()
        {
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.RefillLives, 0);
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.UnlimitedLives, 0);
        }
    }

    public class MovedPercentProduct : BoosterProduct
    {
        public MovedPercentProduct(string id, string name, int virtualPrice, int order, ProductDisplayStatus displayStatus = ProductDisplayStatus.None)
            : base(id, name, virtualPrice, true, order, displayStatus, Currency.Virtual)
        {
        }

        public override void Apply()
        {
            ParseModule.GameStateController.UpdateVirtualGoods(ParseModule.GameStateController.VirtualGoodType.MovesPercent, 0);
        }

        public override bool IsConsumed()
        {
            // Reports consumed only while the game state's MovesBoost equals exactly 1.
            return ParseModule.GameStateController.GameState.MovesBoost == 1;
        }
    }


    public class RoadblockUnlockProduct : BoosterProduct
    {
        /// <summary>
        /// Uses the base defaults: order -1, no display badge and virtual currency.
        /// </summary>
        public RoadblockUnlockProduct(string id, string name, int virtualPrice) : base(id, name, virtualPrice, false)
        {
        }

        public override void Apply()
        {
            ParseModule.GameStateController.OnRoadblockBought();
        }
    }

    public class ExtraMovesProduct : BoosterProduct
    {
        public ExtraMovesProduct(string id, string name, int virtualPrice) : base(id, name, virtualPrice, false)
        {
        }

        public override void Apply()
        {
            // Adds exactly 3 moves and only when a puzzle is running; otherwise it logs an error
            // and grants nothing.
            if (Puzzle.Instance)
            {
                Puzzle.Instance.AddMovesContinue(3);
            }
            else
            {
                Debug.LogError("Moves can only be added in the game");
            }
        }
    }
}
