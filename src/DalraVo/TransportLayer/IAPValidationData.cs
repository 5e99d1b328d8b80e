/*
 * Types for server-side receipt checks: settings with key, timeout and build number, a request
 * pairing device meta with a receipt string, the reply's state and status numbers, the codes those
 * numbers and HTTP responses are compared with, and a three-way outcome.
 */
using System;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class IAPServerValidatorSettings
    {
        public string securityKey;
        /// <summary>
        /// Defaults to 5 when the serialized settings give no other value.
        /// </summary>
        public int requestTimeOut = 5;
        public string buildNumber;
    }

    /// <summary>
    /// Adds nothing to CrossPromotionActionMeta, so validation requests carry the same thirteen
    /// device and app fields.
    /// </summary>
    [Serializable]
    public class IAPValidationMeta : CrossPromotionActionMeta
    {
        public IAPValidationMeta(string device_id, string platform, string advertising_id, string bundle_id,
            int session, string sdk_version, string os_version, string device_model, string connection_type,
            string app_version, string build_number, string engine_version, long timestamp)
            : base(device_id, platform, advertising_id, bundle_id, session, sdk_version, os_version, device_model,
                connection_type, app_version, build_number, engine_version, timestamp)
        {
        }
    }

    /// <summary>
    /// Request body: the meta block and the receipt text, stored as given by the constructor.
    /// </summary>
    [Serializable]
    public class ValidationRequestData
    {
        public IAPValidationMeta meta;
        public string receipt;

        public ValidationRequestData(IAPValidationMeta meta, string receipt)
        {
            this.meta = meta;
            this.receipt = receipt;
        }
    }

    /// <summary>
    /// The validation reply: state 0 means the receipt is valid; status carries a
    /// ValidationResponseCode on errors.
    /// </summary>
    [Serializable]
    public class ValidateResponseData
    {
        public int state;
        public int status;
    }

    /// <summary>
    /// SUCCESS and SYSTEM_ERROR are HTTP response codes; the rest are status values of an error reply.
    /// </summary>
    public static class ValidationResponseCode
    {
        public const long SUCCESS = 200;
        public const long SYSTEM_ERROR = 500;
        public const long INTERNAL_SERVER_ERROR = 1000;
        public const long PRODUCT_MISMATCH_ERROR = 1001;
        public const long TOKEN_NOT_FOUND_ERROR = 1002;
        public const long INVALID_TOKEN_ERROR = 1003;
        public const long TIMEOUT = 1004;
        public const long CONFIG_NOT_FOUND = 1005;
    }

    /// <summary>
    /// Declared in this order, so VERIFIED is 0, PENDING 1 and FAILED 2 when cast to int.
    /// </summary>
    public enum IAPServerValidationResult
    {
        VERIFIED,
        PENDING,
        FAILED
    }
}
