// Stand-in for Unibill: the billing service; nothing is bought unless a test's own call records a purchase.
using System.Collections.Generic;

public class Unibiller
{
    private static Dictionary<string, int> sPurchases = new Dictionary<string, int>();

    public static void clearTransactions()
    {
        sPurchases.Clear();
    }

    public static int GetPurchaseCount(string productId)
    {
        int lCount;
        sPurchases.TryGetValue(productId, out lCount);
        return lCount;
    }

    public static void RecordPurchase(string productId)
    {
        sPurchases[productId] = GetPurchaseCount(productId) + 1;
    }
}
