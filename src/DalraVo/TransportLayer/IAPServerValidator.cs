/*
 * Sends an in-app purchase receipt to a remote validation endpoint and reports VERIFIED, FAILED or
 * PENDING through a callback. Initialize must run first. It fills an IAPValidationMeta with device
 * and app details and asks Unity for the advertising id, whose callback later writes that id onto
 * the same meta. ValidateReceiptOnServer is a coroutine that waits for that id and for network
 * reachability. It then refreshes session, connection type and timestamp on the meta, AES-encrypts
 * the JSON request with the configured security key and POSTs it wrapped as {"data": ...}. The
 * HTTP code, and for other codes the status field of the JSON body, chooses the result;
 * ValidateReceiptTest takes the same path for a raw receipt string and only logs what comes back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DalraVo.Security;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Initialize sets the state once; both validation coroutines then read the same validationMeta
    /// and securityKey and rewrite parts of the meta before each request.
    /// </summary>
    public class IAPServerValidator
    {
        private IAPServerValidatorSettings validatorSettings;

        private const string SDK_VERSION = "1.0";

        private IAPValidationMeta validationMeta;
        /// <summary>
        /// Stays null until the advertising id callback runs; the coroutines wait for it to become
        /// non-null, and the callback turns a missing id into an empty string so that wait can end.
        /// </summary>
        private string advertisingId;
        private string runtimePlatform;
        private string securityKey;
        private readonly string ROOT_URL = "https://store.promo-api.example/api/v1";

        private Dictionary<string, string> headers = new Dictionary<string, string>();

        /// <summary>
        /// In seconds, as UnityWebRequest.timeout expects; Initialize replaces the 5 with the value
        /// from the settings.
        /// </summary>
        private int requestTimeout = 5;
        
        /// <summary>
        /// Reference point for GetUTCTimeAsMilliseconds.
        /// </summary>
        private readonly DateTime UnixEpoch =
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public void Initialize(IAPServerValidatorSettings validatorSettings)
        {
            this.validatorSettings = validatorSettings;

            advertisingId = null;
            // Dictionary.Add throws ArgumentException when the key already exists, so a second
            // Initialize on the same instance fails here.
            headers.Add("Content-Type", "application/json");

            runtimePlatform = Application.platform.ToString();
            runtimePlatform = RuntimePlatform.Android.ToString();

            // Both values come from the settings object, so Initialize needs a non-null
            // validatorSettings; the key is used for every AES encryption of the requests.
            securityKey = validatorSettings.securityKey;
            requestTimeout = validatorSettings.requestTimeOut;


            // SetValues overwrites the zero session count before each request and also refreshes
            // the connection type and timestamp; the callback writes the advertising id field.
            validationMeta = new IAPValidationMeta(
                SystemInfo.deviceUniqueIdentifier,
                runtimePlatform,
                string.Empty,
                Application.identifier,
                0,
                SDK_VERSION,
                SystemInfo.operatingSystem,
                SystemInfo.deviceModel,
                string.Empty,
                Application.version,
                validatorSettings.buildNumber,
                Application.unityVersion,
                GetUTCTimeAsMilliseconds()
            );

            // The answer arrives asynchronously; until HandleAdvertisingIdentifierCallback runs,
            // advertisingId stays null and both validation coroutines stop at their first step.
            Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierCallback);
        }

        /// <summary>
        /// Run with StartCoroutine after Initialize; resultCallback receives the same product back,
        /// so one handler can serve several purchases.
        /// </summary>
        internal IEnumerator ValidateReceiptOnServer(Product product, Action<IAPServerValidationResult, Product> resultCallback)
        {
            // WaitUntil checks the lambda each frame, so the request is held until the advertising
            // id callback has stored a value, empty or not.
            if (advertisingId == null)
            {
                yield return new WaitUntil(() => advertisingId != null);
            }

            // Also held while the device reports no network; the request timeout only starts
            // counting once the request is sent.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitUntil(() =>
                    Application.internetReachability != NetworkReachability.NotReachable);
            }

            // Refreshed right before serializing, so the request carries the current session
            // count, connection type and send time rather than the values from Initialize.
            validationMeta.SetValues(SessionCounter.SessionCount, GetConnetionType(), GetUTCTimeAsMilliseconds());

            string data = JsonUtility.ToJson(new ValidationRequestData(validationMeta, product.receipt));
            // Only the encrypted payload is sent, as the one string field of a JSON object; the
            // server must decrypt it with the same security key.
            string dataString = "{\"data\":\"" + DalraVoSecurity.EncryptStringAES(data, securityKey) + "\"}";
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);
            UnityWebRequest validateRequest = new UnityWebRequest(ROOT_URL + "/validation/receipt", "POST");
            validateRequest.uploadHandler = new UploadHandlerRaw(dataBytes);
            validateRequest.downloadHandler = new DownloadHandlerBuffer();
            validateRequest.SetRequestHeader("Content-Type", "application/json");
            validateRequest.timeout = requestTimeout;
            // Yields until the request completes, fails or runs past requestTimeout seconds.
            yield return validateRequest.SendWebRequest();
        
            // A success code alone does not give VERIFIED: the body's state must also be 0. A body
            // that JsonUtility cannot parse lands in the catch and becomes PENDING.
            if (validateRequest.responseCode == ValidationResponseCode.SUCCESS)
            {
                try
                {
                        ValidateResponseData validateResponseData = JsonUtility.FromJson<ValidateResponseData>(validateRequest.downloadHandler.text);

                    	if(validateResponseData.state == 0)
                        	resultCallback(IAPServerValidationResult.VERIFIED, product);
                }
                catch(Exception)
                {
                		resultCallback(IAPServerValidationResult.PENDING, product);
                }
            }
            else if (validateRequest.responseCode == ValidationResponseCode.SYSTEM_ERROR)
            {
                resultCallback(IAPServerValidationResult.PENDING, product);
            }
            else // parse error or internal-server-error
            {
            		// For every other HTTP code, the status field of the JSON body picks the
            		// result. Only PRODUCT_MISMATCH_ERROR and TOKEN_NOT_FOUND_ERROR give FAILED.
            		// Every other status, and any body that fails to parse, gives PENDING.
            		try{
                		ValidateResponseData responseData = JsonUtility.FromJson<ValidateResponseData>(validateRequest.downloadHandler.text);

                		if (responseData.status == ValidationResponseCode.INTERNAL_SERVER_ERROR)
                    		resultCallback(IAPServerValidationResult.PENDING, product);
                		else if (responseData.status == ValidationResponseCode.PRODUCT_MISMATCH_ERROR ||
                   		    responseData.status == ValidationResponseCode.TOKEN_NOT_FOUND_ERROR)
                    		resultCallback(IAPServerValidationResult.FAILED, product);
                		else if (responseData.status == ValidationResponseCode.INVALID_TOKEN_ERROR ||
                   		    responseData.status == ValidationResponseCode.TIMEOUT ||
                   		    responseData.status == ValidationResponseCode.CONFIG_NOT_FOUND)
                    		resultCallback(IAPServerValidationResult.PENDING, product);
                		else
                    		resultCallback(IAPServerValidationResult.PENDING, product);
		            }
                catch(Exception)
               	{
               			resultCallback(IAPServerValidationResult.PENDING, product);
               	}
            }
        }

        /// <summary>
        /// callback for unity identification of user
        /// </summary>
        /// <param name="advertisingID"></param>
        /// <param name="trackingEnabled"></param>
        /// <param name="errorMsg"></param>
        private void HandleAdvertisingIdentifierCallback(string advertisingID, bool trackingEnabled,
            string errorMsg)
        {
            // The waits in both coroutines test only for non-null, so turning a null id into an
            // empty string is what releases them.
            advertisingId = advertisingID;
            if (advertisingId == null)
                advertisingId = string.Empty;
            // Written straight onto the meta, so later requests carry it without another lookup.
            validationMeta.advertising_id = advertisingId;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC; for example, 1.5 seconds past the epoch gives
        /// 1500, since the cast drops any fraction.
        /// </summary>
        private long GetUTCTimeAsMilliseconds()
        {
            return (long) DateTime.Now.ToUniversalTime().Subtract(UnixEpoch).TotalMilliseconds;
        }
        
        /// <summary>
        /// Maps Unity's reachability to the string sent in the meta: carrier data gives "carrier",
        /// local network gives "wifi", anything else gives "none".
        /// </summary>
        private string GetConnetionType()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "carrier";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "wifi";
                case NetworkReachability.NotReachable:
                    return "none";
                default:
                    return "none";
            }
        }
        
        /// <summary>
        /// Diagnostic form of ValidateReceiptOnServer for a raw receipt string: same waits,
        /// encryption and endpoint, but it logs the request and reply and reports no result.
        /// </summary>
        internal IEnumerator ValidateReceiptTest(string receipt, string bundleId)
        {
            Debug.Log("Checking adid");
            if (advertisingId == null)
            {
                yield return new WaitUntil(() => advertisingId != null);
            }
            Debug.Log("Checking connection");
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitUntil(() =>
                    Application.internetReachability != NetworkReachability.NotReachable);
            }
            Debug.Log("Validate Receipt On Server");

            validationMeta.SetValues(SessionCounter.SessionCount, GetConnetionType(),
                GetUTCTimeAsMilliseconds());
            // The bundle id is written onto the shared validationMeta and stays there, so later
            // ValidateReceiptOnServer calls on this instance send it too.
            validationMeta.bundle_id = bundleId;
            string data = JsonUtility.ToJson(
                new ValidationRequestData(validationMeta, receipt), true);
            Debug.Log(data);
            string dataString = "{\"data\":\"" + DalraVoSecurity.EncryptStringAES(data, securityKey) + "\"}";
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);
            UnityWebRequest validateRequest =
                new UnityWebRequest(ROOT_URL + "/validation/receipt", "POST");
            validateRequest.uploadHandler = new UploadHandlerRaw(dataBytes);
            validateRequest.downloadHandler = new DownloadHandlerBuffer();
            validateRequest.SetRequestHeader("Content-Type", "application/json");
            validateRequest.timeout = requestTimeout;
            yield return validateRequest.SendWebRequest();
            
            Debug.Log(string.Format("response code : {0}",validateRequest.responseCode));
            Debug.Log(string.Format("response : {0}", validateRequest.downloadHandler.text));

            if (validateRequest.responseCode == ValidationResponseCode.SUCCESS)
            {
                Debug.Log(string.Format("success : {0}", validateRequest.downloadHandler.text));
                
            }
            else if (validateRequest.responseCode == ValidationResponseCode.SYSTEM_ERROR)
            {
                Debug.Log(string.Format("system error : {0}", validateRequest.error));
            }
            else // parse error or internal-server-error
            {
                // Same status checks as ValidateReceiptOnServer, but each outcome is only logged;
                // a parse failure is logged as an error.
                try
                {
                    var response = validateRequest.downloadHandler.text;
                    
                    ValidateResponseData responseData =
                        JsonUtility.FromJson<ValidateResponseData>(response);

                    if (responseData.status == ValidationResponseCode.INTERNAL_SERVER_ERROR)
                        Debug.Log(string.Format("internal server : {0}", validateRequest.downloadHandler.text));
                    else if (responseData.status == ValidationResponseCode.PRODUCT_MISMATCH_ERROR ||
                             responseData.status == ValidationResponseCode.TOKEN_NOT_FOUND_ERROR)
                        Debug.Log(string.Format("not valid : {0}", validateRequest.downloadHandler.text));
                    else if (responseData.status == ValidationResponseCode.INVALID_TOKEN_ERROR)
                        Debug.Log(string.Format("invalid token : {0}", validateRequest.downloadHandler.text));
                    else if (responseData.status == ValidationResponseCode.TIMEOUT)
                        Debug.Log(string.Format("timeout : {0}", validateRequest.downloadHandler.text));
                    else if (responseData.status == ValidationResponseCode.CONFIG_NOT_FOUND)
                        Debug.Log(string.Format("config not found : {0}", validateRequest.downloadHandler.text));
                    else
                        Debug.Log(string.Format("unknown : {0}", validateRequest.downloadHandler.text));
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    Debug.Log(string.Format("unknown response : {0}", ex));
                }
            }
        }
    }
}
