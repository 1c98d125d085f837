// Stand-in of Unity's engine (built-in components, assets, Resources, Application, PlayerPrefs),
// written from the game's calls. Not Unity's code: it does just what the game and its host use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }
    }

    public class Sprite : Object
    {
        public readonly float width, height;
        internal Sprite(float width, float height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float w = sprite == null ? 0 : sprite.width, h = sprite == null ? 0 : sprite.height;
                return new Bounds(transform.position, new Vector3(Math.Abs(w * s.x), Math.Abs(h * s.y), 0));
            }
        }
    }

    public class CanvasRenderer : Component
    {
        internal float alpha = 1f;
        public void SetAlpha(float value) { alpha = value; }
        public float GetAlpha() { return alpha; }
    }

    public class Canvas : Behaviour
    {
        public Rect pixelRect { get { var r = ((RectTransform)transform).rect; return new Rect(0, 0, r.width, r.height); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Vector3? lastPosition;
        public virtual Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var center = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
                return new Bounds(center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class TextAsset : Object
    {
        public readonly string text;
        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object
    {
        public readonly float length;
        internal AudioClip(float length) { this.length = length; }
    }

    /// <summary>Plays for its clip's length in game time (no sound is made here).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing, paused;
        float startTime, pausedAt;

        public void Play() { playing = true; paused = false; startTime = Time.unscaledTime; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (isPlaying) { paused = true; pausedAt = Time.unscaledTime - startTime; } }
        public void UnPause() { if (paused) { paused = false; startTime = Time.unscaledTime - pausedAt; } }
        public bool isPlaying
        {
            get { return playing && !paused && (loop || clip == null || Time.unscaledTime - startTime < clip.length); }
        }
    }

    public static class Resources
    {
        /// <summary>A registered prefab asset, else a file under dataPath/Resources; null when none.</summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (Engine.assets.TryGetValue(path, out var cached) && type.IsInstanceOfType(cached)) return cached;
            Object asset = null;
            if (Engine.prefabBuilders.TryGetValue(path, out var build))
            {
                Engine.buildingAsset++;
                try { asset = build(); }
                finally { Engine.buildingAsset--; }
            }
            else
            {
                string baseName = Path.Combine(Application.dataPath, "Resources", path);
                foreach (var ext in new[] { ".xml", ".txt", ".png", ".wav" })
                {
                    if (!File.Exists(baseName + ext)) continue;
                    Object candidate = ReadFile(baseName + ext, ext);
                    candidate.name = Path.GetFileName(path);
                    if (type.IsInstanceOfType(candidate)) { asset = candidate; break; }
                }
            }
            if (asset != null) Engine.assets[path] = asset;
            return asset;
        }

        static Object ReadFile(string file, string ext)
        {
            if (ext == ".png")
            {
                byte[] b = File.ReadAllBytes(file);
                int w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                int h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                // IHDR width and height are divided by a fixed 100 pixels per unit. Unity takes
                // pixels per unit from each sprite's import settings instead.
                return new Sprite(w / 100f, h / 100f);
            }
            if (ext == ".wav")
            {
                byte[] b = File.ReadAllBytes(file);
                int byteRate = BitConverter.ToInt32(b, 28);
                int pos = 12, dataSize = 0;
                while (pos + 8 <= b.Length)
                {
                    int size = BitConverter.ToInt32(b, pos + 4);
                    if (b[pos] == 'd' && b[pos + 1] == 'a' && b[pos + 2] == 't' && b[pos + 3] == 'a') { dataSize = size; break; }
                    pos += 8 + size;
                }
                return new AudioClip(byteRate == 0 ? 0 : (float)dataSize / byteRate);
            }
            return new TextAsset(File.ReadAllText(file));
        }
    }

    public static class Application
    {
        /// <summary>The folder that holds Resources: the build output, unless the host sets it.</summary>
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// This is a fixed folder under the system temp path. Unity uses a per-product folder.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin");
        public static bool isPlaying;
        /// <summary>
        /// This only sets a flag, which stops Host.RunSeconds; nothing else ends.
        /// </summary>
        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>Kept in a file under persistentDataPath, one "key=value" a line.</summary>
    public static class PlayerPrefs
    {
        internal static string loadedFrom;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

        static void Load()
        {
            if (loadedFrom == FilePath) return;
            loadedFrom = FilePath;
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('=');
                if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }

        public static bool HasKey(string key) { Load(); return values.ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            Load();
            return values.TryGetValue(key, out var v) ? v : defaultValue;
        }
        public static void SetString(string key, string value)
        {
            Load();
            values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // The whole file is rewritten on every SetString. Unity writes PlayerPrefs to disk on
            // PlayerPrefs.Save or on quit.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
