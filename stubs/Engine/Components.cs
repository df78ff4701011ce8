// Stand-in for Unity's UnityEngine API (Unity cannot run here): camera, renderers, textures, audio, 2D colliders and raycast.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly LiveList<Camera> cameras = new LiveList<Camera>();

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        internal override void OnAttach() { cameras.Add(this); }
        internal override void OnDetach() { cameras.Died(); }

        public static Camera main
        {
            get
            {
                foreach (Camera c in cameras.items)
                {
                    // This also accepts a camera on an object named Main Camera that lacks the
                    // MainCamera tag, unlike Unity, which needs the tag.
                    if (!c.destroyed && c.enabled && (c.go.tag == "MainCamera" || c.go.objName == "Main Camera") && c.go.activeInHierarchy) return c;
                }
                return null;
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }

        /// <summary>
        /// This always uses orthographic math with no rotation, whatever orthographic is set to,
        /// unlike Unity, which applies the camera's projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = UnitsPerPixel;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - pixelWidth / 2f) * k, p.y + (position.y - pixelHeight / 2f) * k, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float k = UnitsPerPixel;
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / k + pixelWidth / 2f, (position.y - p.y) / k + pixelHeight / 2f, position.z - p.z);
        }

        /// <summary>
        /// This draws nothing, so a target texture stays blank, unlike Unity, which renders the
        /// camera's view into it.
        /// </summary>
        public void Render() { }

        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            targetTexture = other.targetTexture;
            enabled = other.enabled;
            transform.position = other.transform.position;
            transform.localEulerAngles = other.transform.localEulerAngles;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public string sortingLayerName { get; set; } = "Default";
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        // Host-facing: a blank sprite of the given size in pixels.
        public static Sprite Create(string name, float width, float height)
        {
            return new Sprite { objName = name, rect = new Rect(0f, 0f, width, height) };
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        public string lastPlayedState { get; private set; }
        public void Play(string stateName) { lastPlayedState = stateName; }
    }

    public enum TextureFormat { ARGB32, RGB24 }
    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels stay blank: nothing is drawn here.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        bool created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }

        public bool Create() { created = true; return created; }
        public void Release() { created = false; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // Host-facing: a silent clip of the given length.
        public static AudioClip Create(string name, float lengthSeconds)
        {
            return new AudioClip { objName = name, length = lengthSeconds };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        bool playing;
        double startedAt;

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Time.timeD;
            Debug.Log("play " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (isPlaying) Debug.Log("stop " + clip.name);
            playing = false;
        }

        public bool isPlaying
        {
            get { return playing && !destroyed && clip != null && (loop || Time.timeD - startedAt < clip.length); }
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        internal static readonly LiveList<BoxCollider2D> colliders = new LiveList<BoxCollider2D>();
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override void OnAttach() { colliders.Add(this); }
        internal override void OnDetach() { colliders.Died(); }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D c) { collider = c; }
        public Collider2D collider { get; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        // A point query (the direction the game passes is zero): the first active box holding the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (BoxCollider2D c in BoxCollider2D.colliders.items)
            {
                if (c.destroyed || !c.enabled || !c.go.active || !c.go.activeInHierarchy) continue;
                Vector3 p = c.transform.position;
                // Only an axis-aligned box of the given size around the object's position is
                // tested. Scale, rotation and every other collider shape are ignored, unlike
                // Unity's raycast, which takes them into account.
                if (Math.Abs(origin.x - p.x) <= c.size.x / 2f && Math.Abs(origin.y - p.y) <= c.size.y / 2f) return new RaycastHit2D(c);
            }
            return default(RaycastHit2D);
        }
    }
}
