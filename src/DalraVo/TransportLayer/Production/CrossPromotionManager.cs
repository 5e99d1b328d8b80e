/*
 * Fetches a cross-promotion ad from a remote API, loads its image and opens the promoted store
 * page when the player clicks. Initialize checks the 32-character API key and secret, builds the
 * meta and the request and click action templates, and asks for the advertising id. RequestAd
 * starts the AdRequester coroutine on the given MonoBehaviour. AdRequester waits for the id and a
 * network, posts the AES-encrypted request and decrypts the reply. On a FILL status it loads the
 * campaign image from PlayerPrefs or the web, stores it in the static result and raises
 * OnCrossPromotionLoaded; any other outcome raises OnCrossPromotionFailed. ShowStorePage reports a
 * click for the loaded ad through SendClickRoutine and then opens the store URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DalraVo.Security;
using UnityEngine;
using UnityEngine.Networking;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Most state is static, so every instance shares one result, meta and advertising id;
    /// Initialize or RequestAd on any instance replaces what the others see.
    /// </summary>
    public class CrossPromotionManager : ICrossPromotionManager
    {
        public event Action<Texture2D> OnCrossPromotionLoaded;
        private CrossPromotionConfig config;
        private MonoBehaviour container;
        public readonly string SDK_VERSION = "1.1";

        private const string ROOT_URL = "https://cross.promo-api.example";
        private const string API_URL = ROOT_URL + "/api/v1";
        private const string REQUEST_URL = API_URL + "/ad?api_key=";
        private const string ACTION_URL = API_URL + "/action?api_key=";
        /// <summary>
        /// The key is appended as a query parameter to both endpoint URLs; the secret is passed
        /// only to the AES encrypt and decrypt calls for request and reply payloads.
        /// </summary>
        private string API_KEY = string.Empty;
        private string API_SECRET = string.Empty;
        private static readonly DateTime UnixEpoch =
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Non-null only after a FILL reply whose image loaded; every status method below reads
        /// this one field.
        /// </summary>
        private static CrossPromotionResult result;
        private static Dictionary<string, string> headers = new Dictionary<string, string>();
        private static int requestTimeout = 5;
        /// <summary>
        /// Null until the advertising id callback runs; AdRequester waits on it.
        /// </summary>
        private static string advertisingId = null;
        private static CrossPromotionActionMeta commonMeta;
        private static CrossPromotionRequestAction requestAction;
        private static CrossPromotionClickAction clickAction;

        private static string runtimePlatform;
        /// <summary>
        /// Kept so RequestAd can stop an earlier request and its image load before starting a new
        /// one.
        /// </summary>
        private Coroutine adRequester;
        private Coroutine imageLoader;
        private Coroutine clickSender;
        /// <summary>
        /// Lets only one click report run at a time; taps that come in while one is in flight are
        /// dropped.
        /// </summary>
        private bool clickSending = false;

        public event Action OnCrossPromotionFailed;

        /// <summary>
        /// call result
        /// </summary>
        private void CrossPromotionResult()
        {
            // With a result, the loaded listener gets the texture and the ad counts as shown; with
            // no listener, nothing happens and showed stays false. With no result, the failed
            // listener fires if one is attached.
            if (result != null)
            {
                if (OnCrossPromotionLoaded != null)
                {
                    result.showed = true;
                    OnCrossPromotionLoaded(result.texture);
                }
            }
            else if (OnCrossPromotionFailed != null)
            {
                OnCrossPromotionFailed();
            }
        }

        /// <summary>
        /// Initialize Crosspromo lib
        /// </summary>
        /// <param name="container"> MonoBehaviour class for coroutine starter</param>
        /// <param name="config">Crosspromo config</param>
        public void Initialize(MonoBehaviour container, CrossPromotionConfig config)
        {
            this.config = config;
            this.container = container;

            advertisingId = null;
            // headers is static and shared by every instance, so the value is set, not added.
            headers["Content-Type"] = "application/json";

            runtimePlatform = Application.platform.ToString();
            runtimePlatform = RuntimePlatform.Android.ToString();
            // Clears an ad left by an earlier call, since result is static.
            result = null;

            API_KEY = config.API_KEY;
            API_SECRET = config.API_SECRET;

            // Each value must be exactly 32 characters, otherwise Initialize throws before
            // building the meta and the actions.
            if (string.IsNullOrEmpty(API_KEY) || API_KEY.Length != 32)
            {
                throw new Exception("Crosspromo - Check your api key");
            }

            if (string.IsNullOrEmpty(API_SECRET) || API_SECRET.Length != 32)
            {
                throw new Exception("Crosspromo - Check your api secret");
            }

            // SetValues replaces the zero session count before each send; the callback fills the
            // advertising id.
            commonMeta = new CrossPromotionActionMeta(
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
                config.BUILD,
                Application.unityVersion,
                GetUTCTimeAsMilliseconds()
            );

            // Template reused for every click: SendClickRoutine writes the request id, campaign
            // and strategy into it before each send.
            clickAction = new CrossPromotionClickAction(
                "CLICK",
                commonMeta,
                new CrossPromotionActionData(string.Empty,
                    new CrossPromotionActionStrategy(string.Empty, string.Empty),
                    new CrossPromotionActionCampaign(string.Empty, string.Empty))
            );

            // Request template with a fixed placement; AdRequester serializes it as is, right
            // after refreshing commonMeta.
            requestAction = new CrossPromotionRequestAction(
                "REQUEST",
                commonMeta,
                new CrossPromotionActionPlacement("CENTER_LEFT")
            );

            // Requests made before this callback runs wait in AdRequester until advertisingId is
            // set. A platform without advertising ids never calls back, so the id is left empty.
            if (!Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierCallback))
                HandleAdvertisingIdentifierCallback(null, false, string.Empty);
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
            // A null id becomes empty so the non-null wait in AdRequester can end.
            advertisingId = advertisingID;
            if (advertisingId == null)
                advertisingId = string.Empty;
            commonMeta.advertising_id = advertisingId;
        }

        /// <summary>
        /// Request ad from server
        /// </summary>
        /// <param name="session"></param>
        public void RequestAd(int session)
        {
            // Clearing first makes IsAdLoaded false at once, before the new request returns.
            result = null;
            // Stops only the ad request and the image load; a click report already running keeps
            // going.
            StopAllCoroutines();
            adRequester = container.StartCoroutine(AdRequester(session, requestTimeout));
        }

        /// <summary>
        /// get ad status
        /// </summary>
        /// <returns></returns>
        public bool IsAdLoaded()
        {
            // True only after a FILL reply and a loaded image; RequestAd and each new AdRequester
            // clear it.
            return result != null;
        }

        public bool IsAdShowed()
        {
            if (result != null)
            {
                // Set by the loaded event or by GetAdTexture.
                return result.showed;
            }

            return false;
        }

        /// <summary>
        /// get cross promotion texture
        /// </summary>
        /// <returns></returns>
        public Texture2D GetAdTexture()
        {
            if (result != null)
            {
                // Reading the texture counts as showing the ad.
                result.showed = true;
                return result.texture;
            }

            return null;
        }

        /// <summary>
        /// Request a ad from server
        /// </summary>
        /// <param name="session">session count</param>
        /// <param name="timeOut">limit of wating request</param>
        /// <returns></returns>
        private IEnumerator AdRequester(int session, int timeOut)
        {
            Log("Start cross ad fetch");
            // Both waits check once per frame; the request is built only when an id (possibly
            // empty) exists and the device reports a network.
            if (advertisingId == null)
            {
                yield return new WaitUntil(() => advertisingId != null);
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitUntil(() =>
                    Application.internetReachability != NetworkReachability.NotReachable);
            }

            result = null;
            // Refreshes the meta with this session and the current connection and time just before
            // requestAction is serialized.
            commonMeta.SetValues(session, GetConnetionType(), GetUTCTimeAsMilliseconds());
            
            string data = JsonUtility.ToJson(requestAction);
            SetRequest(data);
            // The JSON is sent only in AES-encrypted form with API_SECRET, inside {"data": ...}; a
            // 200 reply comes back in the same envelope.
            string dataString = "{\"data\":\"" + DalraVoSecurity.EncryptStringAES(data, API_SECRET) + "\"}";
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);
            UnityWebRequest request = new UnityWebRequest(REQUEST_URL + API_KEY, "POST");
            request.uploadHandler = new UploadHandlerRaw(dataBytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = timeOut;
            Log("Request Url -> " + request.url);
            yield return request.SendWebRequest();

            // On 200 the body is a Data envelope whose data string is decrypted and parsed; any
            // exception there is only logged, and isFill stays false.
            if (request.responseCode == 200L)
            {
                bool isFill = false;
                CrossPromotionResponse response = null;

                string decryptedData = string.Empty;

                try
                {
                    var jsonData = JsonUtility.FromJson<Data>(request.downloadHandler.text);
                    decryptedData = DalraVoSecurity.DecryptStringAES(jsonData.data, API_SECRET);
                    response = JsonUtility.FromJson<CrossPromotionResponse>(decryptedData);
                    
                    // Only the exact status text FILL counts as an ad; any other status goes to
                    // the no-fill branch below.
                    isFill = response.status.Equals("FILL");
                }
                catch (Exception e)
                {
                    SetResponseParseError(request.responseCode.ToString(), e.Message);
                }

                if (response != null)
                {
                    if (isFill)
                    {
                        CrossPromotionFillResponse fillResponse = null;
                        try
                        {
                            // The same decrypted text is parsed again as the fill type to get the
                            // campaign and project details.
                            fillResponse = JsonUtility.FromJson<CrossPromotionFillResponse>(decryptedData);
                            SetResponse(request.responseCode.ToString(),JsonUtility.ToJson(fillResponse,true));
                        }
                        catch (Exception e)
                        {
                            SetResponseParseError(request.responseCode.ToString(), e.Message);
                        }

                        if (fillResponse != null)
                        {
                            // Yielding the started coroutine makes AdRequester wait for the image.
                            // The callback sets result before the final check, so a loaded image
                            // raises the loaded event and a null texture leads to the failure
                            // event.
                            yield return imageLoader = container.StartCoroutine(DownloadImageOrLoadFromCache(
                                fillResponse.campaign.image_url, fillResponse.campaign.id,
                                fillResponse.campaign.version, texture =>
                                {
                                    if (texture != null)
                                    {
                                        result = new CrossPromotionResult(fillResponse, texture, false);
                                        CrossPromotionResult();
                                    }
                                }));
                        }
                    }
                    else
                    {
                        SetResponse(request.responseCode.ToString(), decryptedData);
                        result = null;
                    }
                }
            }
            else if (request.responseCode >= 400L) // parse error
            {
                SetResponse(request.responseCode.ToString(), request.downloadHandler.text);
                CrossPromotionErrorResponse errorResponse;
                try
                {
                    errorResponse =
                        JsonUtility.FromJson<CrossPromotionErrorResponse>(request.downloadHandler
                            .text);
                }
                catch (Exception e)
                {
                    SetResponseParseError(request.responseCode.ToString(), e.Message);
                }
            }
            else
            {
                // Other codes log the body, or the request's error text when the body is empty.
                if (string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    SetResponse(request.responseCode.ToString(), request.error);
                }
                else
                {
                    SetResponse(request.responseCode.ToString(), request.downloadHandler.text);
                }
            }

            request.Dispose();
            // No fill, an error reply or an image that did not load: listeners hear of the failure.
            if (result == null)
                CrossPromotionResult();
        }

        /// <summary>
        /// image loader from cache or download 
        /// </summary>
        /// <param name="url"></param>
        /// <param name="campaingId"></param>
        /// <param name="campaignVersion"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        private IEnumerator DownloadImageOrLoadFromCache(string url, string campaingId, string campaignVersion,
            Action<Texture2D> callback)
        {
            // A 2x2 texture serves as the target; LoadImage resizes it to the size of the cached
            // image.
            Texture2D texture = new Texture2D(2, 2);
            // The cache key joins campaign id, image file name without extension and campaign
            // version. For id "c7", url ".../banner.png" and version "2" the key is "c7-banner-2",
            // so a new version misses the cache and downloads again.
            string filename = string.Format("{0}-{1}-{2}", campaingId,
                Path.GetFileNameWithoutExtension(url), campaignVersion);
            // Cached images live in PlayerPrefs as base64-encoded PNG bytes.
            if (PlayerPrefs.HasKey(filename))
            {
                string base64img = PlayerPrefs.GetString(filename);
                var bytes = Convert.FromBase64String(base64img);
                ImageConversion.LoadImage(texture, bytes);
                while (texture == null)
                {
                    yield return 0;
                }

                callback(texture);
            }
            else
            {
                // Each failure on the download path reports null to the callback.
                UnityWebRequest textureRequest = null;
                try
                {
                    textureRequest = UnityWebRequestTexture.GetTexture(url);
                }
                catch (Exception e)
                {
                    Debug.LogFormat("cross - request texture error - {0}", e.Message);
                }

                if (textureRequest != null)
                {
                    yield return textureRequest.SendWebRequest();
                    // An empty error string means the download worked; the texture is then
                    // PNG-encoded and cached under the key before the callback runs.
                    if (string.IsNullOrEmpty(textureRequest.error))
                    {
                        texture = DownloadHandlerTexture.GetContent(textureRequest);
                        if (texture != null)
                        {
                            byte[] bytes = ImageConversion.EncodeToPNG(texture);
                            var base64img = Convert.ToBase64String(bytes);
                            PlayerPrefs.SetString(filename, base64img);
                            callback(texture);
                        }
                        else
                        {
                            Debug.Log("cross - request texture error - texture is null");
                            callback(null);
                        }
                    }
                    else
                    {
                        Debug.LogFormat("cross - request texture error - {0}", textureRequest.error);
                        callback(null);
                    }

                    textureRequest.Dispose();
                }
                else
                {
                    callback(null);
                }
            }
        }

        /// <summary>
        /// Does nothing without a loaded ad; otherwise it reports the click and opens the ad's
        /// store_url.
        /// </summary>
        public void ShowStorePage(int session)
        {
            if (result != null)
            {
                container.StartCoroutine(SendClickRoutine(result.response.project.store_url, session, requestTimeout));
            }
        }

        private IEnumerator SendClickRoutine(string url, int session, int timeOut)
        {
            // A second call while a click is being reported returns at once, without sending or
            // opening anything.
            if (!clickSending)
            {
                clickSending = true;

                bool errorOccured = false;
                // Copies the request id, campaign and strategy from the current result into the
                // click template; if any part is missing, the exception skips both the report and
                // the store opening.
                try
                {
                    commonMeta.SetValues(session, GetConnetionType(), GetUTCTimeAsMilliseconds());
                    clickAction.data.req_id = result.response.req_id;
                    clickAction.data.campaign.SetData(result.response.campaign.id, result.response.campaign.version);
                    clickAction.data.strategy.SetData(result.response.strategy.id, result.response.strategy.version);
                    errorOccured = false;
                }
                catch (Exception e)
                {
                    errorOccured = true;
                    Log("Send click error -> " + e.Message);
                }

                if (!errorOccured)
                {
                    string data = JsonUtility.ToJson(clickAction, true);
                    SetRequest(data);
                    string dataString = "{\"data\":\"" + DalraVoSecurity.EncryptStringAES(data, API_SECRET) + "\"}";
                    byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataString);
                    UnityWebRequest request = new UnityWebRequest(ACTION_URL + API_KEY, "POST");
                    request.uploadHandler = new UploadHandlerRaw(dataBytes);
                    request.downloadHandler = new DownloadHandlerBuffer();
                    request.SetRequestHeader("Content-Type", "application/json");
                    request.timeout = timeOut;
                    yield return request.SendWebRequest();

                    // The reply is decrypted and parsed only to log it; its content does not
                    // change what happens next.
                    if (request.responseCode == 200L)
                    {
                        try
                        {
                            var requestData = JsonUtility.FromJson<Data>(request.downloadHandler.text);
                            var decryptData = DalraVoSecurity.DecryptStringAES(requestData.data, API_SECRET);
                            var response = JsonUtility.FromJson<CrossPromotionResponse>(decryptData);
                            SetResponse(request.responseCode.ToString(),
                                DalraVoSecurity.DecryptStringAES(requestData.data, API_SECRET));
                        }
                        catch (Exception e)
                        {
                            SetResponseParseError(request.responseCode.ToString(), e.Message);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(request.downloadHandler.text))
                        {
                            SetResponse(request.responseCode.ToString(), request.error);
                        }
                        else
                        {
                            SetResponse(request.responseCode.ToString(), request.downloadHandler.text);
                        }
                    }

                    request.Dispose();
                    Log(string.Format("Ad Url -> <color=cyan>cross-app-url : {0}</color>", url));
                    // The store opens once the report finishes, whatever its HTTP outcome.
                    if (url != null)
                        NativeStore.OpenStore(url);
                }

                // Reset only after the whole report, so the guard also covers the network wait.
                clickSending = false;
            }
        }

        /// <summary>
        /// Same mapping as the validator: carrier data gives "carrier", local network gives "wifi",
        /// anything else gives "none".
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

        private long GetUTCTimeAsMilliseconds()
        {
            // Milliseconds since the Unix epoch in UTC, with any fraction dropped by the cast.
            return (long) DateTime.Now.ToUniversalTime().Subtract(UnixEpoch).TotalMilliseconds;
        }

        private void StopAllCoroutines()
        {
            // Either handle may be null if its coroutine was never started; the helper skips
            // those.
            StopCoroutine(adRequester);
            StopCoroutine(imageLoader);
        }

        private void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                container.StopCoroutine(coroutine);
                coroutine = null;
            }
        }

        private void SetRequest(string request)
        {
        }

        private void SetResponse(string statusCode, string result)
        {
        }

        private void SetResponseParseError(string statusCode, string error)
        {
            Log(String.Format("Response parse error -> statusCode : {0} \n error : {1}", statusCode, error));
        }

        private void SetAdvertisementId(string id)
        {
            Log(String.Format("Advertising id -> {0}", id));
        }

        private void Log(string log)
        {
        }
    }
}
