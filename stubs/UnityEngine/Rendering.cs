/*
 * Stand-in for the Unity engine: the screen, an orthographic camera looking along +z, renderers
 * with per-renderer materials and flat bounds, blank placeholder textures and sprites, text meshes
 * and GUI labels. Nothing is drawn: the player reads these objects to print the scene.
 */
using System.Linq;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        static ScreenOrientation screenOrientation = ScreenOrientation.AutoRotation;

        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;

        /// <summary>Setting a fixed orientation turns the screen, so width and height swap when the shape changes.</summary>
        public static ScreenOrientation orientation
        {
            get { return screenOrientation; }
            set
            {
                screenOrientation = value;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if ((landscape && width < height) || (portrait && width > height))
                {
                    int w = width;
                    width = height;
                    height = w;
                }
            }
        }

        internal static void Reset(int w, int h)
        {
            width = w;
            height = h;
            screenOrientation = ScreenOrientation.AutoRotation;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get
            {
                return Engine.LiveObjects.Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        /// <summary>
        /// Unlike Unity, this ignores the camera's rotation and always treats the camera as
        /// orthographic, with orthographicSize as half the view height.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { name = "blank " + width + "x" + height; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect and pivot are ignored, and the sprite keeps no reference to the texture, only
        /// its name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public void SetTexture(string propertyName, Texture texture)
        {
            // Only _MainTex is kept and other property names are dropped; Unity stores a texture
            // under any property the shader has.
            if (propertyName == "_MainTex") mainTexture = texture;
        }
    }

    public class Renderer : Component
    {
        Material ownMaterial;
        public bool enabled = true;

        public Material material
        {
            get { return ownMaterial ?? (ownMaterial = new Material()); }
            set { ownMaterial = value; }
        }

        /// <summary>A flat rectangle: the object's position and its scale in x and y.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0));
            }
        }

        internal void CopyMaterial() { if (ownMaterial != null) ownMaterial = (Material)ownMaterial.CloneMembers(); }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        /// <summary>
        /// Only the text is recorded; position and style are ignored and nothing is drawn.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Engine.guiLabels.Add(text); }
    }
}
