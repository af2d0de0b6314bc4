// Stand-in for Unibill (in-app billing): Unibiller and its types. It is ready after Initialise with
// one item per product given, and every purchase answers unpaid (failed). Only the tests may make
// purchases paid, through the internal switch Unibiller.PaidForTests. Callbacks come at the next
// frame, through the frame loop's scheduler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Unibill
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, PurchaseType type)
        {
            Id = id;
            Type = type;
        }

        internal string Id { get; private set; }
        internal PurchaseType Type { get; private set; }
    }

    public enum PurchaseFailureReason { ITEM_UNAVAILABLE, BILLER_NOT_READY, PAYMENT_DECLINED }

    public class PurchaseFailedEvent
    {
        internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason, string message)
        {
            PurchasedItem = item;
            Reason = reason;
            Message = message;
        }

        public PurchasableItem PurchasedItem { get; private set; }
        public PurchaseFailureReason Reason { get; private set; }
        public string Message { get; private set; }
    }
}

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public enum PurchaseType { Consumable, NonConsumable }

public class PurchasableItem
{
    internal PurchasableItem(string id, string price)
    {
        Id = id;
        localizedPriceString = price;
    }

    public string Id { get; private set; }
    public string localizedPriceString { get; private set; }
    /// <summary>
    /// Always "USD" here, whatever the price string says, where the real biller reports each item's
    /// currency code as the store gives it.
    /// </summary>
    public string isoCurrencySymbol { get { return "USD"; } }

    public override string ToString()
    {
        return Id;
    }
}

public static class Unibiller
{
    /// <summary>For tests only: when set, purchases complete (paid) instead of failing unpaid.</summary>
    internal static bool PaidForTests;

    public static event Action<UnibillState> onBillerReady;
    public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<PurchasableItem> onPurchaseComplete;

    public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

    /// <summary>One item per product, priced $0.99, $1.99, ... in the order given.</summary>
    public static void Initialise(List<Unibill.ProductDefinition> products)
    {
        // Prices come from the position alone, so the third product gets 0.99 + 2 = 2.99, written
        // "$2.99" with a dot in any culture; the real biller takes them from the store.
        AllPurchasableItems = products.Select((p, i) => new PurchasableItem(p.Id, "$" + (0.99 + i).ToString("0.00", CultureInfo.InvariantCulture))).ToArray();
        Debug.Log("Unibill: ready with " + AllPurchasableItems.Length + " products");
        Later(() => { if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS); });
    }

    public static void initiatePurchase(string productId, string developerPayload = "")
    {
        var item = AllPurchasableItems.FirstOrDefault(i => i.Id == productId);
        var paid = PaidForTests && item != null;
        Debug.Log("Unibill: purchase of " + productId + (item == null ? " failed: no such product" : paid ? " paid (test switch)" : " answered unpaid"));
        Later(() =>
        {
            if (paid)
            {
                if (onPurchaseComplete != null) onPurchaseComplete(item);
            }
            else if (onPurchaseFailed != null)
            {
                onPurchaseFailed(item == null
                    ? new Unibill.PurchaseFailedEvent(null, Unibill.PurchaseFailureReason.ITEM_UNAVAILABLE, "unknown product " + productId)
                    : new Unibill.PurchaseFailedEvent(item, Unibill.PurchaseFailureReason.PAYMENT_DECLINED, "unpaid"));
            }
        });
    }

    static void Later(Action action)
    {
        Task.Factory.StartNew(() =>
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }, CancellationToken.None, TaskCreationOptions.None, EngineLoop.Scheduler);
    }
}
