// Stand-in for the Unity engine: sprites, textures and PNG data, renderers, 2D physics, the animator, screen capture.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    // Keeps the PNG bytes it was loaded from; nothing is decoded beyond the size in the PNG header.
    public sealed class Texture2D : Texture
    {
        internal byte[] png;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // Only the PNG signature and header are checked here, so JPG data returns false,
            // though Unity's LoadImage also decodes JPG; markNonReadable is ignored.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(Signature) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
            tex.width = Int(data, 16);
            tex.height = Int(data, 20);
            tex.png = (byte[])data.Clone();
            return true;
        }

        // The kept bytes; a texture made blank (screen capture, new Texture2D) encodes as a black PNG of its size.
        public static byte[] EncodeToPNG(this Texture2D tex) => (byte[])(tex.png ??= Blank(Math.Max(1, tex.width), Math.Max(1, tex.height))).Clone();

        static int Int(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        static byte[] Blank(int w, int h)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[w + 1];
                for (int i = 0; i < h; i++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(Signature);
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 0, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ crc >> 1 : crc >> 1;
            }
            crc = ~crc;
            s.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            s.Write(body);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }

    // The renderer's stand-in: a blank texture of the screen's size.
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get => transform.position;
            // Moves the transform at once, whereas in Unity a position set on a Rigidbody2D
            // reaches the transform only after the next physics step.
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    // A plain Collider2D is a point (radius 0).
    public class Collider2D : Behaviour
    {
        internal virtual float Radius => 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        // The first enabled collider (in creation order) on an active object of a masked layer whose circle overlaps
        // the given one; depth is not checked.
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            foreach (var c in Engine.colliders)
                if (!c.destroyed && c.m_Enabled && c.go.activeInHierarchy && (layerMask & 1 << c.go.layer) != 0 && Vector2.Distance(point, c.transform.position) < radius + c.Radius)
                    return c;
            return null;
        }
    }

    public static class RectTransformUtility
    {
        // The rect is sizeDelta centred on the RectTransform's world position.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 c = rect.position, s = rect.sizeDelta;
            // Pivot, scale and rotation are ignored here, while Unity tests the point against the
            // rect's transformed corners.
            return Math.Abs(screenPoint.x - c.x) <= s.x / 2 && Math.Abs(screenPoint.y - c.y) <= s.y / 2;
        }
    }

    // No clips run: Play records the state; a state's length is what SetStateLength gave it (0 otherwise).
    public class Animator : Behaviour
    {
        [SerializeField] List<string> stateNames = new List<string>();
        [SerializeField] List<float> stateLengths = new List<float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public string CurrentState { get; private set; }
        public void SetStateLength(string state, float seconds)
        {
            int i = stateNames.IndexOf(state);
            if (i < 0)
            {
                stateNames.Add(state);
                stateLengths.Add(seconds);
            }
            else stateLengths[i] = seconds;
        }
        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        /// <summary>
        /// layer and normalizedTime are ignored; Unity uses them to pick the layer and the point in
        /// the state to start from.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => CurrentState = stateName;
        /// <summary>
        /// Any name is stored or read here, and a name never set reads false; Unity warns when the
        /// controller has no such parameter.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int i = CurrentState == null ? -1 : stateNames.IndexOf(CurrentState);
            return new AnimatorStateInfo(i < 0 ? 0 : stateLengths[i]);
        }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; }
        internal AnimatorStateInfo(float length) { this.length = length; }
    }
}
