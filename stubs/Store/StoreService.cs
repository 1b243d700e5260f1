// Stand-in for the app store's billing service: keeps the product ids it is given; every product
// is unpaid. Not any store SDK's code.
using System.Collections.Generic;

namespace Store
{
    public static class StoreService
    {
        static readonly HashSet<string> products = new HashSet<string>();
        static readonly object gate = new object();

        // Adds the ids to the known products (the store's product list from the plist).
        public static void SyncProducts(IEnumerable<string> ids)
        {
            lock (gate)
            {
                foreach (var id in ids)
                {
                    products.Add(id);
                }
            }
        }

        public static IReadOnlyCollection<string> Products
        {
            get { lock (gate) { return new List<string>(products); } }
        }

        // Nothing is ever bought through the stand-in.
        public static bool IsPaid(string id)
        {
            return false;
        }

        // Forgets every product.
        public static void Reset()
        {
            lock (gate) { products.Clear(); }
        }
    }
}
