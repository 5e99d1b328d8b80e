/*
 * Plain serializable shapes for cross-promotion traffic: a config with credentials and build, two
 * outgoing actions that share one meta block but differ in their data, reply types for a fill and
 * an error, and a result that keeps a fill reply with its texture and shown flag. Strategy and
 * campaign in a click reuse the id and version pair, while the fill's campaign also carries an
 * image_url that the click's does not.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Passed to ICrossPromotionManager.Initialize together with the MonoBehaviour that hosts the
    /// manager.
    /// </summary>
    [Serializable]
    public class CrossPromotionConfig
    {
        public string API_KEY;
        public string API_SECRET;
        public string BUILD;
    }

    /// <summary>
    /// Device and app data sent with every action; session, connection and time are refreshed
    /// before each send.
    /// </summary>
    [Serializable]
    public class CrossPromotionActionMeta
    {
        public string device_id;
        public string platform;
        public string advertising_id;
        public string bundle_id;
        public int session;
        public string sdk_version;
        public string os_version;
        public string device_model;
        public string connection_type;
        public string app_version;
        public string build_number;
        public string engine_version;
        public long timestamp;

        /// <summary>
        /// Copies each of the thirteen arguments to the field of the same name; IAPValidationMeta
        /// passes its arguments through unchanged.
        /// </summary>
        public CrossPromotionActionMeta(string device_id, string platform, string advertising_id, string bundle_id,
            int session, string sdk_version, string os_version, string device_model, string connection_type,
            string app_version, string build_number, string engine_version, long timestamp)
        {
            this.device_id = device_id;
            this.platform = platform;
            this.advertising_id = advertising_id;
            this.bundle_id = bundle_id;
            this.session = session;
            this.sdk_version = sdk_version;
            this.os_version = os_version;
            this.device_model = device_model;
            this.connection_type = connection_type;
            this.app_version = app_version;
            this.build_number = build_number;
            this.engine_version = engine_version;
            this.timestamp = timestamp;
        }

        /// <summary>
        /// The other ten fields keep their constructor values, so one meta object can be reused for
        /// every action.
        /// </summary>
        public void SetValues(int session, string connection_type, long timestamp)
        {
            this.session = session;
            this.connection_type = connection_type;
            this.timestamp = timestamp;
        }
    }

    /// <summary>
    /// A request action: an action name, the meta block and the placement being asked for.
    /// </summary>
    [Serializable]
    public class CrossPromotionRequestAction
    {
        public string action;
        public CrossPromotionActionMeta meta;
        public CrossPromotionActionPlacement data;

        public CrossPromotionRequestAction(string action, CrossPromotionActionMeta meta, CrossPromotionActionPlacement data)
        {
            this.action = action;
            this.meta = meta;
            this.data = data;
        }
    }

    /// <summary>
    /// Same layout as the request action, but data names a reply and the strategy and campaign it
    /// chose instead of a placement.
    /// </summary>
    [Serializable]
    public class CrossPromotionClickAction
    {
        public string action;
        public CrossPromotionActionMeta meta;
        public CrossPromotionActionData data;

        public CrossPromotionClickAction(string action, CrossPromotionActionMeta meta, CrossPromotionActionData data)
        {
            this.action = action;
            this.meta = meta;
            this.data = data;
        }
    }

    [Serializable]
    public class CrossPromotionActionPlacement
    {
        public string placement;

        public CrossPromotionActionPlacement(string placement)
        {
            this.placement = placement;
        }
    }

    [Serializable]
    public class CrossPromotionActionData
    {
        /// <summary>
        /// Same name as req_id in CrossPromotionFillResponse; strategy is the same class as the
        /// fill's strategy field.
        /// </summary>
        public string req_id;
        public CrossPromotionActionStrategy strategy;
        public CrossPromotionActionCampaign campaign;

        public CrossPromotionActionData(string req_id, CrossPromotionActionStrategy strategy, CrossPromotionActionCampaign campaign)
        {
            this.req_id = req_id;
            this.strategy = strategy;
            this.campaign = campaign;
        }
    }

    /// <summary>
    /// Shared id and version pair; each subclass only forwards its constructor arguments to
    /// SetData.
    /// </summary>
    [Serializable]
    public abstract class CrossPromotionActionItem
    {
        public string id;
        public string version;

        public void SetData(string id, string version)
        {
            this.id = id;
            this.version = version;
        }
    }

    [Serializable]
    public class CrossPromotionActionStrategy : CrossPromotionActionItem
    {
        public CrossPromotionActionStrategy(string id, string version)
        {
            SetData(id, version);
        }
    }

    [Serializable]
    public class CrossPromotionActionCampaign : CrossPromotionActionItem
    {
        public CrossPromotionActionCampaign(string id, string version)
        {
            SetData(id, version);
        }
    }

    /// <summary>
    /// The envelope of every request and reply body: data holds the AES text of the payload.
    /// </summary>
    [Serializable]
    public class Data
    {
        public string data;
    }

    /// <summary>
    /// Base reply holding status; CrossPromotionFillResponse extends it, while
    /// CrossPromotionErrorResponse declares status as its own field beside message.
    /// </summary>
    [Serializable]
    public class CrossPromotionResponse
    {
        public string status;
    }

    [Serializable]
    public class CrossPromotionFillResponse : CrossPromotionResponse
    {
        public string req_id;
        public CrossPromotionFillCampaign campaign;
        public CrossPromotionActionStrategy strategy;
        public CrossPromotionProject project;
    }

    /// <summary>
    /// Unlike CrossPromotionActionCampaign, this campaign has image_url as well as id and version.
    /// </summary>
    [Serializable]
    public class CrossPromotionFillCampaign
    {
        public string id;
        public string version;
        public string image_url;
    }

    [Serializable]
    public class CrossPromotionProject
    {
        public string store_url;
    }

    [Serializable]
    public class CrossPromotionErrorResponse
    {
        public string status;
        public string message;
    }

    /// <summary>
    /// Pairs a fill reply with a texture and a flag for whether it has been shown; the constructor
    /// stores the three values as given.
    /// </summary>
    [Serializable]
    public class CrossPromotionResult
    {
        public CrossPromotionFillResponse response;
        public Texture2D texture;
        public bool showed;

        public CrossPromotionResult(CrossPromotionFillResponse response, Texture2D texture, bool showed)
        {
            this.response = response;
            this.texture = texture;
            this.showed = showed;
        }
    }
}
