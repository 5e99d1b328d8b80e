// Stands in for the native share sheet (Instagram sharing): logs and records what would be shared.
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public enum InstagramShareType { CHOOSER }

    public class ShareMediaManager
    {
        public readonly List<(string text, string url, Texture2D image, InstagramShareType type)> Shares = new List<(string, string, Texture2D, InstagramShareType)>();

        public void ShareOnInstagram(string text, string url, Texture2D image, InstagramShareType type)
        {
            Debug.Log($"ShareMediaManager: share on Instagram ({type}) \"{text}\" {url} image {(image == null ? "none" : image.name)}");
            Shares.Add((text, url, image, type));
        }

        public void Clear() => Shares.Clear();
    }
}
