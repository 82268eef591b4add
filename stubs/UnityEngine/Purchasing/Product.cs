// Stand-in for Unity IAP's products (not Unity's code): Product, ProductDefinition, ProductMetadata,
// ProductType, IDs and the store names. The stand-in has no store catalogue, so a
// product's metadata is built from its id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        // The stand-in's store knows no prices: the title and description are the product id and
        // the price is zero in the currency below.
        private const string StandInCurrency = "USD";

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
            decimal price = 0m;
            string priceString = price.ToString("0.00", CultureInfo.InvariantCulture) + " " + StandInCurrency;
            metadata = new ProductMetadata(priceString, definition.id, definition.id, StandInCurrency, price);
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; private set; }
        public string transactionID { get; private set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        // Called by the stand-in store when a paid purchase goes through.
        internal void SetPurchased(string store, string transaction)
        {
            transactionID = transaction;
            receipt = "{\"Store\":\"" + store + "\",\"TransactionID\":\"" + transaction + "\",\"Payload\":\"\"}";
        }
    }

    // Store-specific ids of one product: store name -> id in that store.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                m_Ids[store] = id;
            }
        }

        internal string Find(string store)
        {
            string id;
            return m_Ids.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_Ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class MacAppStore
    {
        public const string Name = "MacAppStore";
    }
}
