// Stand-in for Unity (not Unity's code): the UI, rendering and TextMeshPro classes the CraftCards scripts call.
// Nothing is drawn: each keeps the state that the scripts set, for the host to read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }

        /// <summary>The top-most canvas above this one (itself when none is).</summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c && c) root = c;
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds((rect.size / 2f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static Dictionary<string, Shader> _shipped;

        private Shader(string name) { this.name = name; }

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }

        /// <summary>A shader shipped with the build (a .shader file in the output, by the name on its Shader line), else null.</summary>
        public static Shader Find(string name)
        {
            _shipped ??= Directory.EnumerateFiles(AppContext.BaseDirectory, "*.shader", SearchOption.AllDirectories)
                .Select(f => Regex.Match(File.ReadAllText(f), "^\\s*Shader\\s+\"([^\"]+)\"", RegexOptions.Multiline))
                .Where(m => m.Success).Select(m => m.Groups[1].Value).Distinct()
                .ToDictionary(n => n, n => new Shader(n));
            return _shipped.TryGetValue(name, out var shader) ? shader : null;
        }
    }

    public sealed class Material : Object
    {
        private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Shader shader { get; }

        public Material(Shader shader) { this.shader = shader; name = shader.name; }

        public Material(Material source) : this(source.shader)
        {
            foreach (var p in source._properties) _properties[p.Key] = p.Value;
        }

        public void SetFloat(int id, float value) => _properties[id] = value;
        public void SetVector(int id, Vector4 value) => _properties[id] = value;
        public void SetTexture(int id, Texture value) => _properties[id] = value;
        public float GetFloat(int id) => _properties.TryGetValue(id, out var v) ? (float)v : 0f;
        public Vector4 GetVector(int id) => _properties.TryGetValue(id, out var v) ? (Vector4)v : default;
        public Texture GetTexture(int id) => _properties.TryGetValue(id, out var v) ? (Texture)v : null;
    }

    /// <summary>An orthographic camera, one world unit a screen pixel.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// In this stub, this is simply the first camera found. Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(new Vector3(position.x, position.y, transform.position.z), transform.forward);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// In this stub, the camera is ignored and the point's x and y are returned as they are.
        /// Unity projects the point through the given camera.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }

    /// <summary>Nothing is drawn: Play starts no particles.</summary>
    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; }
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, whereas Unity reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// In this stub, an unset material reads null. Unity's Graphic returns its default material
        /// instead.
        /// </summary>
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class GraphicRaycaster : Behaviour { }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
