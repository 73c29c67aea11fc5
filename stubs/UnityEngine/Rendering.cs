// Stands in for Unity's rendering parts: renderers, meshes, materials, shaders, textures, fonts and layers keep plain state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows;
        public bool receiveShadows;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode;
        public int sortingOrder;
        Material[] mMaterials = new Material[] { new Material((Shader)null) };

        public Material material
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set { mMaterials = new Material[] { value }; }
        }

        public Material sharedMaterial
        {
            // Material and sharedMaterial are the same object here, unlike Unity, where reading
            // material replaces the shared one with a copy owned by this renderer.
            get { return material; }
            set { material = value; }
        }

        public Material[] materials
        {
            get { return mMaterials; }
            set { mMaterials = value; }
        }

        public Material[] sharedMaterials
        {
            get { return materials; }
        }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;

        public Mesh sharedMesh
        {
            get { return mesh; }
        }
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mFloats = new Dictionary<string, float>(source.mFloats);
            name = source.name;
        }

        public void SetFloat(string name, float value)
        {
            mFloats[name] = value;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Every name gives a new shader here, unlike Unity, which returns null when no shader
            // has that name.
            return new Shader { name = name };
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
    }

    public class Font : Object
    {
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic
    }

    public struct LayerMask
    {
        static readonly List<string> msNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            int index = msNames.IndexOf(layerName);
            // An unknown name is added as a new layer here, unlike Unity, which returns -1 for a
            // name not defined in the project.
            if (index < 0 && msNames.Count < 32 && layerName.Length > 0)
            {
                msNames.Add(layerName);
                index = msNames.Count - 1;
            }
            return index;
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off
    }
}
