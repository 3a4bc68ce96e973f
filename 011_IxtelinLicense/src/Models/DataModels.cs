/*
 * Plain data classes that Json.NET maps to and from the store's JSON. The lower-case property
 * names mirror the field names in the payloads, and most values stay strings for callers to parse.
 */
using System.Linq;

namespace Ixtelin.License.Models
{
    public class AppStoreErrorData
    {
        public AppStoreError error { get; set; }
    }

    public class AppStoreError
    {
        public string code { get; set; }
        public string message { get; set; }
        public ErrorData data { get; set; }
    }

    public class ErrorData
    {
        public string from { get; set; }
        public string to { get; set; }
        public string balance { get; set; }
    }
    



    /// <summary>
    /// IsSucceed false with a null ErrorData means there was no usable server error, which callers
    /// turn into the "-1" code.
    /// </summary>
    public class AppStoreResult<T>
    {
        public bool IsSucceed { get; set; }
        public AppStoreErrorData ErrorData { get; set; }
        public T Data { get; set; }
    }

    public class EntitlementInfo
    {
        public PurchasesInfo[] purchases { get; set; }
        public SubscriptionsInfo[] subscriptions { get; set; }
    }

    public class PurchasesInfo
    {
        public string identifier { get; set; }
        public string priceInCents { get; set; }
        public string date { get; set; }
        public string gamer { get; set; }
        public string uuid { get; set; }
        public string localPrice { get; set; }
        public string currency { get; set; }
        public string type { get; set; }
    }

    public class SubscriptionsInfo
    {
        /// <summary>
        /// The client treats "0" as active and maps every other value to an error code.
        /// </summary>
        public string status { get; set; }
        public string identifier { get; set; }
        public string createdAt { get; set; }
        public string expiresAt { get; set; }
        public string canceledAt { get; set; }
        public string uuid { get; set; }
        public string licensable { get; set; }
        public string licenseLimit { get; set; }
        public string licenses { get; set; }
    }

    /// <summary>
    /// Encrypted envelope used at both decryption layers: a base64 RSA-encrypted AES key, a base64
    /// IV and the encrypted blob text.
    /// </summary>
    public class EntitlementResponseData
    {
        public string key { get; set; }
        public string iv { get; set; }
        public string blob { get; set; }
    }

    
    /// <summary>
    /// Serializes to a gamer object holding a key field, the body that uploads the client's public
    /// PEM key.
    /// </summary>
    public class GamerKey
    {
        public Gamer gamer { get; set; }
        
    }

    public class Gamer
    {
        public string key { get; set; }
    }
    /// <summary>
    /// Body of the voucher redeem call; the client fills both ids with fixed values.
    /// </summary>
    public class VoucherRedeemData
    {
        public string game_id { get; set; }
        public string product_id { get; set; }
    }

    /// <summary>
    /// Redeem response; the client reads only result.subscription.expiresAt from it.
    /// </summary>
    public class VoucherRedeemInfo
    {
        public RedeemInfo result { get; set; }
    }

    public class RedeemInfo
    {
        public string type { get; set; }
        public string product { get; set; }
        public string game { get; set; }
        public string productKind { get; set; }
        public Subcription subscription { get; set; }
    }

    public class Subcription
    {
        public string expiresAt { get; set; }
        public string licensable { get; set; }
        public string licenseLimit { get; set; }
    }
}
