/*
 * Field-only classes: PurchasedProducts nests a PurchaseApp, which nests a PurchaseEle, each with
 * a preset receipt id and a purchase date held as numeric text, alongside ArcadeScore's four
 * integer fields.
 */
namespace DraneRex.Shared.ViewModels
{
    public class ArcadeScore
    {
        public int sf;
        public int e;
        public int i;
        public int v;
    }

    public class PurchasedProducts
    {
        public PurchaseApp purchaseApp = new PurchaseApp();
    }

    public class PurchaseApp
    {
        public string receiptId = "pre-paid-app";
        public string purchaseDate = "1573558220";
        public PurchaseEle purchaseEle = new PurchaseEle();
    }

    public class PurchaseEle
    {
        public string receiptId = "dummy-receipt";
        public string purchaseDate = "1573558232";
    }
}
