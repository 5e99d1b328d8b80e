// Stands in for the cross-promotion ad server: encrypted ad requests answered FILL or NO_FILL, the campaign image, and click actions.
using System;
using System.Collections.Generic;
using System.Net;
using DalraVo.Security;
using DalraVo.TransportLayer;
using UnityEngine;

namespace Servers
{
    public class CrossPromotionServer : LocalServer
    {
        public const string Host = "cross.promo-api.example";
        public static readonly byte[] DefaultImage = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR42mM4oaEBRwzIHAB22gjBHLtS3wAAAABJRU5ErkJggg==");

        private readonly string apiKey;
        private readonly string apiSecret;

        public bool Fill = true;
        public string CampaignId = "campaign-1";
        public string CampaignVersion = "1";
        public string StrategyId = "strategy-1";
        public string StrategyVersion = "1";
        public string StoreUrl = "https://store.example/promoted-game";
        public byte[] Image = DefaultImage;

        public readonly List<CrossPromotionRequestAction> AdRequests = new List<CrossPromotionRequestAction>();
        public readonly List<CrossPromotionClickAction> Clicks = new List<CrossPromotionClickAction>();
        public int ImageDownloads;
        public int RefusedRequests;

        public string ImageUrl => $"{BaseUrl}/images/{CampaignId}.png";

        public CrossPromotionServer(string apiKey, string apiSecret)
        {
            this.apiKey = apiKey;
            this.apiSecret = apiSecret;
        }

        protected override void Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path == "/images/" + CampaignId + ".png")
            {
                ImageDownloads++;
                Reply(response, 200, Image, "image/png");
                return;
            }
            bool ad = path == "/api/v1/ad", click = path == "/api/v1/action";
            if (request.HttpMethod != "POST" || !(ad || click))
            {
                Reply(response, 404, Error("not found"));
                return;
            }
            if (request.QueryString["api_key"] != apiKey)
            {
                RefusedRequests++;
                Reply(response, 401, Error("invalid api key"));
                return;
            }
            string json;
            try
            {
                json = DalraVoSecurity.DecryptStringAES(JsonUtility.FromJson<Data>(body).data, apiSecret);
            }
            catch (Exception)
            {
                RefusedRequests++;
                Reply(response, 400, Error("payload does not decrypt"));
                return;
            }
            if (ad)
            {
                var action = JsonUtility.FromJson<CrossPromotionRequestAction>(json);
                if (action.action != "REQUEST")
                {
                    RefusedRequests++;
                    Reply(response, 400, Error("expected REQUEST"));
                    return;
                }
                AdRequests.Add(action);
                CrossPromotionResponse answer = Fill ? new CrossPromotionFillResponse
                {
                    status = "FILL",
                    req_id = "req-" + AdRequests.Count,
                    campaign = new CrossPromotionFillCampaign { id = CampaignId, version = CampaignVersion, image_url = ImageUrl },
                    strategy = new CrossPromotionActionStrategy(StrategyId, StrategyVersion),
                    project = new CrossPromotionProject { store_url = StoreUrl },
                } : new CrossPromotionResponse { status = "NO_FILL" };
                ReplyEncrypted(response, JsonUtility.ToJson(answer));
            }
            else
            {
                var action = JsonUtility.FromJson<CrossPromotionClickAction>(json);
                if (action.action != "CLICK")
                {
                    RefusedRequests++;
                    Reply(response, 400, Error("expected CLICK"));
                    return;
                }
                Clicks.Add(action);
                ReplyEncrypted(response, JsonUtility.ToJson(new CrossPromotionResponse { status = "OK" }));
            }
        }

        private void ReplyEncrypted(HttpListenerResponse response, string json)
        {
            Reply(response, 200, JsonUtility.ToJson(new Data { data = DalraVoSecurity.EncryptStringAES(json, apiSecret) }));
        }

        private static string Error(string message)
        {
            return JsonUtility.ToJson(new CrossPromotionErrorResponse { status = "ERROR", message = message });
        }
    }
}
