/*
 * Pairs a purchase's raw receipt JSON with its signature so both can be serialised as one string.
 */
namespace PrideLin.StoreKit
{
    public class AndroidReceiptInfo
    {
        public string receiptJSON;
        public string signature;
    }
}
