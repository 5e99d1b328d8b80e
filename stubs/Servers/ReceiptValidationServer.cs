// Stands in for the receipt-validation server: decrypts each receipt request and refuses it unless a test verified that receipt.
using System;
using System.Collections.Generic;
using System.Net;
using DalraVo.Security;
using DalraVo.TransportLayer;
using UnityEngine;

namespace Servers
{
    public enum ReceiptReply { Normal, SystemError, Unreadable }

    public class ReceiptValidationServer : LocalServer
    {
        public const string Host = "store.promo-api.example";

        private readonly string securityKey;
        private readonly HashSet<string> verifiedReceipts = new HashSet<string>();

        public ReceiptReply ReplyMode = ReceiptReply.Normal;
        public readonly List<ValidationRequestData> Requests = new List<ValidationRequestData>();
        public int RefusedRequests;

        public ReceiptValidationServer(string securityKey)
        {
            this.securityKey = securityKey;
        }

        public void Verify(string receipt)
        {
            lock (this)
            {
                verifiedReceipts.Add(receipt);
            }
        }

        protected override void Handle(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/api/v1/validation/receipt")
            {
                Reply(response, 404, Answer(1, ValidationResponseCode.CONFIG_NOT_FOUND));
                return;
            }
            if (ReplyMode == ReceiptReply.SystemError)
            {
                Reply(response, (int)ValidationResponseCode.SYSTEM_ERROR, Answer(1, ValidationResponseCode.INTERNAL_SERVER_ERROR));
                return;
            }
            if (ReplyMode == ReceiptReply.Unreadable)
            {
                Reply(response, 200, "<html>Service unavailable</html>");
                return;
            }
            ValidationRequestData data;
            try
            {
                string json = DalraVoSecurity.DecryptStringAES(JsonUtility.FromJson<Data>(body).data, securityKey);
                data = JsonUtility.FromJson<ValidationRequestData>(json);
            }
            catch (Exception)
            {
                RefusedRequests++;
                Reply(response, 400, Answer(1, ValidationResponseCode.TOKEN_NOT_FOUND_ERROR));
                return;
            }
            Requests.Add(data);
            if (data.receipt != null && verifiedReceipts.Contains(data.receipt))
            {
                Reply(response, 200, Answer(0, ValidationResponseCode.SUCCESS));
            }
            else
            {
                RefusedRequests++;
                Reply(response, 400, Answer(1, ValidationResponseCode.TOKEN_NOT_FOUND_ERROR));
            }
        }

        private static string Answer(int state, long status)
        {
            return JsonUtility.ToJson(new ValidateResponseData { state = state, status = (int)status });
        }
    }
}
