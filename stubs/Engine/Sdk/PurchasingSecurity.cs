// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and the key classes the IAP
// obfuscator generates per project. The key classes hold no key, and the validator rejects every receipt.
namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : System.Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
        public string purchaseToken { get; private set; }
        public string transactionID { get; private set; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt rejected: no store key to check it against.");
        }
    }
}
