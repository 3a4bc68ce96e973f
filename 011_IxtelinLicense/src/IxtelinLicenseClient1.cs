/*
 * Talks to a JSON store API for license operations. RegisterAsync and GetCurrentLicenseAsync first
 * upload the client's RSA public key, then either redeem a voucher or fetch entitlements, whose
 * payload is wrapped in two encrypted layers. Those layers need the matching private key and a
 * server public key to open. The private helpers return AppStoreResult values instead of throwing,
 * and the public methods fold any failure into an AppStoreErrorData code that TransferErrorInfo
 * turns into the IxtelinLicenseRequestException they throw. The key from the upload step is kept
 * in a field and is needed to decrypt entitlements, so the upload has to run first.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Ixtelin.Emily.Common;
using Ixtelin.License;
using Ixtelin.License.Commons;

using System.Xml.Linq;
using Newtonsoft.Json;
using Ixtelin.License.Models;
using System.IO.Compression;
using OpenSSL.Crypto;
namespace Ixtelin.License
{
    public class IxtelinLicenseClient1 : IIxtelinLicenseClient
    {
        /// <summary>
        /// One HttpClient is reused for every request this instance sends.
        /// </summary>
        private HttpClient _client;
        /// <summary>
        /// Set by RefreshGamerId and read by CheckEntitlement to decrypt the outer layer with the
        /// private key; it is null until the key upload has run.
        /// </summary>
        private RSA rsaProvider;
       
        public IxtelinLicenseClient1()
        {
            _client = new HttpClient();
        }

        private string _userUUID;
        /// <summary>
        /// UserUUID and UserToken go out as the gamer UUID and session token headers on each
        /// request that CreateRequest builds.
        /// </summary>
        public string UserUUID 
        {
            get
            {
                return _userUUID;
            }
            set
            {
                _userUUID = value;
            }
        }

        private string _userToken;
        public string UserToken
        {
            get
            {
                return _userToken;
            }
            set
            {
                _userToken = value;
            }
        }

        /// <summary>
        /// Base URL that CreateRequest joins with a slash to each relative path; an empty value
        /// makes every request throw.
        /// </summary>
        private string _serverUrl = "https://store-api.example/api/v1";
        public string ServerUrl
        {
            get
            {
                return _serverUrl;
            }
            set
            {
                _serverUrl = value;
            }
        }

        /// <summary>
        /// "0" selects the test server public key in CheckEntitlement; any other value selects the
        /// production key.
        /// </summary>
        private string _apiVersion = "0";
        public string APIVersion
        {
            get
            {
                return _apiVersion;
            }
            set
            {
                _apiVersion = value;
            }
        }

        /// <summary>
        /// ServiceCode and AppID are likewise copied into the device and console id headers.
        /// </summary>
        private string _serviceCode;
        public string ServiceCode
        {
            get
            {
                return _serviceCode;
            }
            set
            {
                _serviceCode = value;
            }
        }

        private string _appID;
        public string AppID
        {
            get
            {
                return _appID;
            }
            set
            {
                _appID = value;
            }
        }

        /// <summary>
        /// Reads the first subscription of the decrypted entitlements and turns it into a License.
        /// Status "0" together with a createdAt and an expiresAt that both parse gives a result. A
        /// date that does not parse becomes code 2028, and so does an empty or missing subscription
        /// list or a null status, which throws inside the try.
        /// </summary>
        public async Task<IxtelinLicenseResult<License>> GetCurrentLicenseAsync(MachineID machineID)
        {
            var result = new IxtelinLicenseResult<License>();

            AppStoreErrorData errorData = null;
            // Each call uploads the key again, so rsaProvider is replaced every time.
            var refreshResult = await RefreshGamerId();

            if (refreshResult.IsSucceed)
            {
                var entitlementResult = await CheckEntitlement();
                if (entitlementResult.IsSucceed)
                {
                    try
                    {
                        // ConstructErrorByStatus returns null only for status "0"; status "2", for
                        // example, yields code 4002 and later ResultCode -4.
                        errorData = ConstructErrorByStatus(entitlementResult.Data.subscriptions[0].status);
                        if(errorData==null)
                        {
                            result.Data = new License();
                            // The store gives no license code, so a fixed placeholder text is
                            // stored.
                            result.Data.Code = "App store do not provide";
                            DateTime registerTime;
                            if (DateTime.TryParse(entitlementResult.Data.subscriptions[0].createdAt, out registerTime))
                            {
                                result.Data.RegisterTime = registerTime;
                                DateTime expireTime;
                                if (DateTime.TryParse(entitlementResult.Data.subscriptions[0].expiresAt, out expireTime))
                                {
                                    result.Data.ExpireTime = expireTime;
                                }
                                else
                                {
                                    errorData = ConstructVoucherNotFoundError();
                                }
                                
                            }
                            else
                            {
                                errorData = ConstructVoucherNotFoundError();
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        errorData = ConstructVoucherNotFoundError();
                    }
                    
                }
                else if (entitlementResult.ErrorData != null)
                {
                    // A failed step that carries a server error body passes that error on; a
                    // failure with no body, such as a swallowed exception, becomes the generic
                    // "-1" code.
                    errorData = entitlementResult.ErrorData;
                }
                else
                {
                    errorData = ConstructHttpError();
                }
            }
            else if (refreshResult.ErrorData != null)
            {
                errorData = refreshResult.ErrorData;
            }
            else
            {
                errorData = ConstructHttpError();
            }

            // TransferErrorInfo is called even on success so that result.Time receives the
            // completion time; the exception is thrown only when an error was collected.
            IxtelinLicenseRequestException ex2 = TransferErrorInfo(errorData);
            result.Time = ex2.Time;
            if (errorData!=null)
            {
                throw ex2;
            }
            
            return result;
        }

        /// <summary>
        /// Uploads the key, redeems the code as a voucher for the fixed game and product, and
        /// returns a License whose expiry comes from the redeemed subscription. A response without
        /// result.subscription throws inside the try and is reported as code 2028, and so is an
        /// expiresAt that does not parse.
        /// </summary>
        public async Task<IxtelinLicenseResult<License>> RegisterAsync(string licenseCode)
        {
            var result = new IxtelinLicenseResult<License>();

            AppStoreErrorData errorData = null;
            var refreshResult = await RefreshGamerId();

            if (refreshResult.IsSucceed)
            {
                var redeemResult = await RedeemVoucher(licenseCode);
                if (redeemResult.IsSucceed)
                {
                    try
                    {
                        result.Data = new License();
                        result.Data.Code = "App store do not provide";
                        DateTime expireTime;
                        if (DateTime.TryParse(redeemResult.Data.result.subscription.expiresAt, out expireTime))
                        {
                            // The redeem response carries no creation time, so the local time of
                            // redemption is used.
                            result.Data.RegisterTime = DateTime.Now;
                            result.Data.ExpireTime = expireTime;
                        }
                        else
                        {
                            errorData = ConstructVoucherNotFoundError();
                        }
                    }
                    catch (Exception ex)
                    {
                        errorData = ConstructVoucherNotFoundError();
                    }

                }
                else if (redeemResult.ErrorData != null)
                {
                    errorData = redeemResult.ErrorData;

                }
                else
                {
                    errorData = ConstructHttpError();
                }
            }
            else if (refreshResult.ErrorData != null)
            {
                errorData = refreshResult.ErrorData;
            }
            else
            {
                errorData = ConstructHttpError();
            }

            // The error folding is the same as in GetCurrentLicenseAsync: a non-null errorData
            // ends in a throw.
            IxtelinLicenseRequestException ex2 = TransferErrorInfo(errorData);
            result.Time = ex2.Time;
            if (errorData != null)
            {
                throw ex2;
            }

            return result;
        }

        public Task<IxtelinLicenseResult<License>> RegisterFreeTrialAsync(MachineID machineID)
        {
            throw new NotImplementedException();
        }

        public Task<IxtelinLicenseResult<License>> GetLicenseAsync(DeviceIdentity deviceID)
        {
            throw new NotImplementedException();
        }

        public Task<bool> IsRegisteredFreeTrialAsync(MachineID machineID)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the RSA key pair from PEMKeyService, stores it in rsaProvider and uploads its
        /// public PEM with PUT gamers/key. Only 201 Created counts as success; any other status
        /// reads the error body. An exception, a null key or a null response leaves IsSucceed false
        /// with no ErrorData, which callers map to code "-1".
        /// </summary>
        private async Task<AppStoreResult<object>> RefreshGamerId()
        {
            var result = new AppStoreResult<object>();
            result.IsSucceed = false;

            try
            {
                rsaProvider = PEMKeyService.GetRSA();
                if(rsaProvider !=null)
                {
                    string pemKey = rsaProvider.PublicKeyAsPEM;
                    var gamerKey = new GamerKey();
                    Gamer gamer = new Gamer();
                    gamer.key = pemKey;
                    gamerKey.gamer = gamer;
                    var content = JsonConvert.SerializeObject(gamerKey);
                    var request = CreateRequest("gamers/key", content, HttpMethod.Put);

                    HttpResponseMessage response = await _client.SendAsync(request);
                    if (response != null)
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.Created)
                        {
                            result.IsSucceed = true;
                        }
                        else
                        {
                            result.IsSucceed = false;
                            // If the error body is not valid JSON, deserialization throws, the
                            // catch below swallows it and ErrorData stays null.
                            result.ErrorData = await GetError(response);
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Fetches the purchases for the fixed game and unwraps two layers. The outer envelope's
        /// key is decrypted with the private key from RefreshGamerId and used with its IV to
        /// decrypt the blob. That plaintext is a second envelope whose key is recovered with the
        /// server public key, and its blob decrypts to the EntitlementInfo JSON. Any null along the
        /// way leaves IsSucceed false with no ErrorData.
        /// </summary>
        private async Task<AppStoreResult<EntitlementInfo>> CheckEntitlement()
        {
            var result = new AppStoreResult<EntitlementInfo>();
            result.IsSucceed = false;
            try
            {
                string uri = "games/com.ixtelin.cortex.pc/purchases";
                // Passing an empty string means CreateRequest attaches no body to the GET.
                var request = CreateRequest(uri, string.Empty, HttpMethod.Get);
                HttpResponseMessage response = await _client.SendAsync(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        EntitlementResponseData entitlement = JsonConvert.DeserializeObject<EntitlementResponseData>(responseContent);
                        if (entitlement != null)
                        {
                            byte[] iv = Convert.FromBase64String(entitlement.iv);
                            // rsaProvider is null if RefreshGamerId obtained no key; the resulting
                            // exception is caught and the call fails without ErrorData.
                            byte[] blob = rsaProvider.PrivateDecrypt(Convert.FromBase64String(entitlement.key), RSA.Padding.PKCS1);
                            // encryptedContent holds the output of AESDecrypt, the outer layer's
                            // plaintext, which is itself another envelope.
                            string encryptedContent = PEMKeyService.AESDecrypt(entitlement.blob, blob, iv);
                            if (encryptedContent != null)
                            {
                                var encryptedEntitlement = JsonConvert.DeserializeObject<EntitlementResponseData>(encryptedContent);
                                byte[] secondIv = Convert.FromBase64String(encryptedEntitlement.iv);
                                RSA serverPubKey = null;
                                if (APIVersion.Equals("0"))
                                { 
                                    serverPubKey = PEMKeyService.GetRsaPublicProviderFromPem("Test_CortexPCKey.pem");
                                }
                                else
                                {
                                    serverPubKey = PEMKeyService.GetRsaPublicProviderFromPem("Production_CortexPCKey.pem");
                                }
                                
                                if (serverPubKey != null)
                                {
                                    // The inner AES key is recovered with PublicDecrypt under the
                                    // server public key, the reverse of the outer layer, which
                                    // used the client's private key.
                                    byte[] secondBlob = serverPubKey.PublicDecrypt(Convert.FromBase64String(encryptedEntitlement.key), RSA.Padding.PKCS1);
                                    string secondEncryptedContent = PEMKeyService.AESDecrypt(encryptedEntitlement.blob, secondBlob, secondIv);
                                    if (secondEncryptedContent != null)
                                    {
                                        var secondEncryptedEntitlement = JsonConvert.DeserializeObject<EntitlementInfo>(secondEncryptedContent);
                                        if (secondEncryptedEntitlement != null)
                                        {
                                            result.IsSucceed = true;
                                            result.Data = secondEncryptedEntitlement;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        result.IsSucceed = false;
                        result.ErrorData = await GetError(response);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Redeems a voucher with PUT vouchers/{code}/redeem, sending fixed game and product ids.
        /// Only 200 OK with a non-null JSON body succeeds; other statuses collect the error body,
        /// and exceptions leave the result failed without ErrorData.
        /// </summary>
        private async Task<AppStoreResult<VoucherRedeemInfo>> RedeemVoucher(string voucher)
        {
            var result = new AppStoreResult<VoucherRedeemInfo>();
            result.IsSucceed = false;

            try
            {
                string uri = string.Format("vouchers/{0}/redeem", voucher);
                var redeemData = new VoucherRedeemData();
                redeemData.game_id = "com.ixtelin.cortex.pc";
                redeemData.product_id = "gamecasterpro";
                var content = JsonConvert.SerializeObject(redeemData);
                var request = CreateRequest(uri, content, HttpMethod.Put);

                HttpResponseMessage response = await _client.SendAsync(request);
                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        VoucherRedeemInfo voucherRedeemInfo = JsonConvert.DeserializeObject<VoucherRedeemInfo>(responseContent);
                        if(voucherRedeemInfo!=null)
                        {
                            result.IsSucceed = true;
                            result.Data = voucherRedeemInfo;
                        }
                    }
                    else
                    {
                        result.IsSucceed = false;
                        result.ErrorData = await GetError(response);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Builds a request for a path under ServerUrl, so "gamers/key" becomes ServerUrl +
        /// "/gamers/key". A JSON body is attached only when content is non-empty, and the same six
        /// headers, including the identity values, are added to every request.
        /// </summary>
        private HttpRequestMessage CreateRequest(string path, string content, HttpMethod httpMethod)
        {
            if (string.IsNullOrEmpty(_serverUrl))
            {
                throw new InvalidOperationException("_serverUrl url can not be null or empty");
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("urlFuncPart");
            }

            var uri = string.Format("{0}/{1}", _serverUrl, path); ;

            var request = new HttpRequestMessage(httpMethod, uri);

            if (!string.IsNullOrEmpty(content))
            {
                var httpContent = new StringContent(content, Encoding.UTF8);
                httpContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                request.Content = httpContent;
            }

            request.Headers.Add("ContentType", "application/json");
            request.Headers.Add("Accept", "application/json");
            request.Headers.Add("X-OUYA-Console-Id", AppID);
            request.Headers.Add("X-OUYA-Device", ServiceCode);
            request.Headers.Add("X-Ixtelin-Gamer-UUID", UserUUID);
            request.Headers.Add("X-Ixtelin-Session-Token", UserToken);

            return request;
        }

        /// <summary>
        /// Returns the server's JSON error object, or null for an empty body or a body that is
        /// literally null; malformed JSON throws to the caller.
        /// </summary>
        private async Task<AppStoreErrorData> GetError(HttpResponseMessage response)
        {
            string errorContent = await response.Content.ReadAsStringAsync();
            if (!string.IsNullOrEmpty(errorContent))
            {
                AppStoreErrorData RespondError = JsonConvert.DeserializeObject<AppStoreErrorData>(errorContent);
                if (RespondError != null)
                {
                    return RespondError;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a store error code to an IxtelinLicenseRequestException stamped with the current
        /// local time. Code "-1" sets only the status ExpectationFailed. Any other code sets status
        /// OK, ErrorNumber 0 and a ResultCode from the table below, with unknown codes falling back
        /// to -7. A null errorData yields an exception that carries just the time.
        /// </summary>
        private IxtelinLicenseRequestException TransferErrorInfo(AppStoreErrorData errorData)
        {
            var newEx = new IxtelinLicenseRequestException();
            newEx.Time = DateTime.Now;
                
            if (errorData!=null)
            {
                switch (errorData.error.code)
                {
                    case "-1":
                        newEx.HttpStatusCode = System.Net.HttpStatusCode.ExpectationFailed;
                        break;
                    default:
                        newEx.HttpStatusCode = System.Net.HttpStatusCode.OK;
                        newEx.ErrorNumber = 0;
                        switch (errorData.error.code)
                        {
                            case "1000":
                            case "1001":
                            case "2001":
                            case "2005":
                            case "2006":
                            case "2024":
                            case "2026":
                            case "2039":
                            case "2047":
                                // For example, code 1000, which is also produced for unknown
                                // subscription statuses, gives ResultCode -7.
                                newEx.ResultCode = -7;
                                break;
                            case "2028":
                            case "2032":
                            case "2050":
                                newEx.ResultCode = -2;
                                break;
                            case "2031":
                                newEx.ResultCode = 2;
                                break;
                            case "2049":
                                newEx.ResultCode = -51;
                                break;
                            case "2051":
                            case "4002":
                                newEx.ResultCode = -4;
                                break;
                            case "4001":
                                newEx.ResultCode = 5;
                                break;
                            case "4003":
                                newEx.ResultCode = -41;
                                break;
                            default:
                                newEx.ResultCode = -7;
                                break;

                        }
                        break;
                }
            }

            return newEx;
        }

        /// <summary>
        /// Code 2028 stands for any unparseable or missing voucher or subscription data;
        /// TransferErrorInfo maps it to ResultCode -2.
        /// </summary>
        private AppStoreErrorData ConstructVoucherNotFoundError()
        {
            AppStoreErrorData error = new AppStoreErrorData();
            error.error = new AppStoreError();
            error.error.code = "2028";
            return error;
        }

        /// <summary>
        /// Code "-1" marks failures with no server error body; TransferErrorInfo maps it to status
        /// ExpectationFailed.
        /// </summary>
        private AppStoreErrorData ConstructHttpError()
        {
            AppStoreErrorData error = new AppStoreErrorData();
            error.error = new AppStoreError();
            error.error.code = "-1";
            return error;
        }

        /// <summary>
        /// Maps a subscription status to an error. "0" returns null, meaning no error, while "1",
        /// "2" and "3" map to 4001, 4002 and 4003, which become ResultCodes 5, -4 and -41; anything
        /// else maps to 1000. A null status throws NullReferenceException at Equals.
        /// </summary>
        private AppStoreErrorData ConstructErrorByStatus(string status)
        {
            if(status.Equals("0"))
            {
                return null;
            }

            AppStoreErrorData error = new AppStoreErrorData();
            error.error = new AppStoreError();
            switch (status)
            {
                case "1":
                    error.error.code = "4001";
                    break;
                case "2":
                    error.error.code = "4002";
                    break;
                case "3":
                    error.error.code = "4003";
                    break;
                default:
                    error.error.code = "1000";
                    break;
            }
            return error;
            
        }
    }
}
