// Stands in for the platform's store-page opener: logs and records each URL it would open.
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public static class NativeStore
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenStore(string url)
        {
            Debug.Log("NativeStore: open " + url);
            OpenedUrls.Add(url);
        }

        public static void Clear() => OpenedUrls.Clear();
    }
}
