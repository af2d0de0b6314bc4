/*
 * Builds and holds the game's product catalogue from two server lists: real-money or ad-funded
 * acorn packs, and virtual-currency boosters. Each SetProducts overload rebuilds its own store
 * lists, registers every product in the shared AllProducts lookup by id, and sorts the lists for
 * display. GetDefinitions turns the fiat acorn packs into definitions for the billing layer, and
 * RestoreProduct reapplies a product found by id.
 */
using System;
using System.Collections.Generic;
using ParseModule.LocalData;
using Purchasing;

public static class ProductList
{
    /// <summary>
    /// Shared by both SetProducts overloads and never cleared, so the first product registered
    /// under an id stays even if a later call brings a newer one.
    /// </summary>
    public static Dictionary<string, Product> AllProducts = new Dictionary<string, Product>();

    public static List<StoreProduct> AcornStoreProducts;
    public static List<StoreProduct> BoosterStoreProducts;
    public static List<StoreProduct> HintStoreProducts;
    public static List<StoreProduct> TotemStoreProducts;

    /// <summary>
    /// Null until the fiat SetProducts runs; GetDefinitions relies on that to detect an unset
    /// catalogue.
    /// </summary>
    private static List<AcornProduct> FiatProducts;

    /// <summary>
    /// Single-slot shortcuts set while loading virtual products; when several rows match the same
    /// Store keyword, the last one in the list wins.
    /// </summary>
    public static BoosterProduct MoreMoves;
    public static BoosterProduct PassRoadblock;
    public static BoosterProduct RefillLives;
    #region Store

    public static void SetProducts(List<FiatProduct> products)
    {
        AcornStoreProducts = new List<StoreProduct>();
        FiatProducts = new List<AcornProduct>();

        for (int i = 0; i < products.Count; i++)
        {
            ProductDisplayStatus displayStatus = DisplayStatus(products[i].DisplayType);
            // Only the exact display type "advert" marks a pack as ad-funded; every other pack
            // counts as real money and is also added to FiatProducts.
            Currency type = products[i].DisplayType == "advert" ? Currency.Advertisment : Currency.Fiat;

            AcornProduct product = new AcornProduct(products[i].ProductId, products[i].Amount, type, products[i].Order, displayStatus);

            AcornStoreProducts.Add(product);

            if (!AllProducts.ContainsKey(product.id))
                AllProducts.Add(product.id, product);

            if (type == Currency.Fiat)
            {
                FiatProducts.Add(product);
            }
        }

        // Ascending by order; List.Sort is not stable, so packs sharing an order value may appear
        // in any relative order.
        SortByOrder(ref AcornStoreProducts);
    }

    /// <summary>
    /// Returns an empty list and logs an error when the fiat catalogue has not been set, so
    /// SetProducts(List&lt;FiatProduct&gt;) must run first to get any definitions.
    /// </summary>
    public static List<ProductDefinition> GetDefinitions()
    {
        List<ProductDefinition> purchaseables = new List<ProductDefinition>();

        if (FiatProducts == null)
        {
            UnityEngine.Debug.LogError("No Products Set");
            return purchaseables;
        }
        for (int i = 0; i < FiatProducts.Count; i++)
        {
            purchaseables.Add(new ProductDefinition(FiatProducts[i].id, FiatProducts[i].isConsumable));
        }

        return purchaseables;
    }

    #endregion


    #region Boosters
    public static void SetProducts(List<VirtualProduct> products)
    {
        BoosterStoreProducts = new List<StoreProduct>();
        HintStoreProducts = new List<StoreProduct>();
        TotemStoreProducts = new List<StoreProduct>();

        for (int i = 0; i < products.Count; i++)
        {
            BoosterProduct product = CreateProduct(products[i]);

            // Rows whose id matches no known product type are dropped from every list.
            if (product == null)
                continue;

            if (!AllProducts.ContainsKey(product.id))
                AllProducts.Add(product.id, product);


            // Products without a Store value are still registered for lookup and restore, but
            // appear in no store list.
            if (string.IsNullOrEmpty(products[i].Store))
                continue;

            // Store is matched by substring, not equality, so one row such as "Booster,Moves"
            // lands in the booster list and also fills MoreMoves.
            if (products[i].Store.Contains("Booster"))
                BoosterStoreProducts.Add(product);

            if (products[i].Store.Contains("Hint"))
                HintStoreProducts.Add(product);

            if (products[i].Store.Contains("Totem"))
                TotemStoreProducts.Add(product);

            if (products[i].Store.Contains("Moves"))
                MoreMoves = product;

            if (products[i].Store.Contains("Roadblock"))
                PassRoadblock = product;
            
            if (products[i].Store.Contains("RefillLives"))
                RefillLives = product;
        }

        SortByOrder(ref BoosterStoreProducts);
        // Hints and totems are sorted by id in ordinal order instead of by the order field.
        SortByAlphabetical(ref HintStoreProducts);
        SortByAlphabetical(ref TotemStoreProducts);
    }

    private static void SortByOrder(ref List<StoreProduct> products)
    {
        OrderList(ref products, (p1, p2) => p1.order.CompareTo(p2.order));
    }

    private static void SortByAlphabetical(ref List<StoreProduct> products)
    {
        OrderList(ref products, (p1, p2) => String.Compare(p1.id, p2.id, StringComparison.Ordinal));
    }

    private static void OrderList(ref List<StoreProduct> productList, Comparison<StoreProduct> sorter)
    {
        if (sorter != null) productList.Sort(sorter);
    }


	/// <summary>
	/// Looks up the product in the shared catalogue and runs its Apply, so it only works after the
	/// relevant SetProducts has registered the id.
	/// </summary>
	public static void RestoreProduct(string id)
    {
        if (AllProducts.ContainsKey(id))
        {
            UnityEngine.Debug.Log("Restored Purchase of " + id);
            AllProducts[id].Apply();
        }
        else
        {
            UnityEngine.Debug.LogError("Product could not be restored because it does not exist \n" + id);
        }
    }

    /// <summary>
    /// Checks run in a fixed order: any id containing "hints" becomes a HintsProduct, then any
    /// containing "spinToken" becomes a SpinTokenProduct, and only then are exact ids matched. The
    /// moves and roadblock products get no order or display status, so they carry the defaults of
    /// -1 and None.
    /// </summary>
    static BoosterProduct CreateProduct(VirtualProduct product)
    {
        if (product.ProductId.Contains("hints"))
        {
            // Example: an id ending in ".hints.5" yields an amount of 5.
            int amount = QuantityFromId(product.ProductId);

            return new HintsProduct(product.ProductId,
                                    product.Name,
                                    product.Price,
                                    amount,
                                    product.Order,
                                    DisplayStatus(product.DisplayType));
        }

        if (product.ProductId.Contains("spinToken"))
        {
            int amount = QuantityFromId(product.ProductId);

            return new SpinTokenProduct(product.ProductId,
                                    product.Name,
                                    product.Price,
                                    amount,
                                    product.Order,
                                    product.DisplayType == "advert" ? Currency.Advertisment : Currency.Virtual,
                                    DisplayStatus(product.DisplayType));
        }

        switch (product.ProductId)
        {
            case "foresthome.virtual.refillLives":
                return new RefillLivesProduct(product.ProductId,
                    product.Name,
                    product.Price,
                    product.Order,
                    DisplayStatus(product.DisplayType));

            case "foresthome.virtual.extraLives":
                return new ExtraLivesProduct(product.ProductId,
                    product.Name,
                    product.Price,
                    product.Order,
                    DisplayStatus(product.DisplayType));

            case "foresthome.virtual.unlimitedLives":
                return new UnlimitedLivesProduct(product.ProductId,
                    product.Name,
                    product.Price,
                    product.Order,
                    DisplayStatus(product.DisplayType));

            case "foresthome.virtual.movesPercent":
                return new MovedPercentProduct(product.ProductId,
                    product.Name,
                    product.Price,product.Order,DisplayStatus(product.DisplayType));

            case "foresthome.virtual.moves.3":
                return new ExtraMovesProduct(product.ProductId,
                    product.Name,
                    product.Price);

            case "foresthome.virtual.roadblock":
                return new RoadblockUnlockProduct(product.ProductId,
                    product.Name,
                    product.Price);

        }

        return null;
    }

    static int QuantityFromId(string id)
    {
        string[] terms = id.Split('.');
        int quantity;
        if (int.TryParse(terms[terms.Length - 1], out quantity))
            return quantity;

        // Throwing here stops the whole SetProducts loop, leaving the store lists partly filled
        // and unsorted.
        throw new Exception("Product quantity no parseable: " + id);
    }

    /// <summary>
    /// Any other value, including "advert" and null, maps to None.
    /// </summary>
    static ProductDisplayStatus DisplayStatus(string displayType)
    {
        switch (displayType)
        {
            case "popular":
                return ProductDisplayStatus.Popular;
            case "bestValue":
                return ProductDisplayStatus.BestValue;
            default:
                return ProductDisplayStatus.None;
        }
    }
    #endregion
}
