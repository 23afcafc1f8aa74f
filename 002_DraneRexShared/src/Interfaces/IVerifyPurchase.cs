/*
 * Contract for checking a signed purchase and for transforming a key by an integer offset.
 */
using System.Threading.Tasks;

namespace DraneRex.Shared.Interfaces
{
    public interface IVerifyPurchase
    {
        public string TransformKey(string key, int offset);
        public Task<bool> VerifyPurchase(string signedData, string signature,
        string productId, string transactionId);
    }
}
