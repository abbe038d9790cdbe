// Stand-in for the Unity engine: renderers, materials, textures, sprites, meshes, lights and render settings (they keep what is set on them; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Flat = 3
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>The shader of that name; there is no shader library, so it is a named placeholder.</summary>
        public static Shader Find(string name)
        {
            // Never null here, and each call gives a new object, unlike Unity, which returns null
            // for a shader name it does not know.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        [SerializeField]
        private Shader m_Shader;

        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        [SerializeField]
        private int m_Width;

        [SerializeField]
        private int m_Height;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        /// <summary>Takes the size from PNG or JPEG data; false (and no change) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the size is read from the image header and no pixels are decoded, unlike Unity,
            // which fills the texture with the decoded image.
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = BigEndian(data, 16, 4);
                m_Height = BigEndian(data, 20, 4);
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        m_Height = BigEndian(data, i + 5, 2);
                        m_Width = BigEndian(data, i + 7, 2);
                        return true;
                    }
                    i += 2 + BigEndian(data, i + 2, 2);
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int start, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[start + i];
            }
            return value;
        }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The texture, rect and pivot are ignored and the sprite keeps none of them, unlike
            // Unity, whose sprite is built from them.
            return new Sprite();
        }
    }

    public sealed class Mesh : Object
    {
        [SerializeField]
        private Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material[] materials
        {
            // Returns the same Material objects as sharedMaterials, unlike Unity, where reading
            // materials makes copies of the materials for this renderer and assigns them to it.
            get { return (Material[])m_Materials.Clone(); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
        }

        /// <summary>The first material; setting it replaces the first slot.</summary>
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField]
        private float m_Time = 5f;

        /// <summary>How long the trail lasts in seconds.</summary>
        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public void Clear()
        {
        }
    }

    public enum LightShadows
    {
        None = 0
    }

    public sealed class Light : Behaviour
    {
        [SerializeField]
        private LightShadows m_Shadows;

        public LightShadows shadows
        {
            get { return m_Shadows; }
            set { m_Shadows = value; }
        }
    }

    public enum FogMode
    {
        Linear = 1,
        ExponentialSquared = 3
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }

        public static Color fogColor { get; set; }

        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;

        public static float fogDensity { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;

        public static AmbientMode ambientMode { get; set; }

        public static Color ambientLight { get; set; }

        public static float ambientIntensity { get; set; } = 1f;

        public static Material skybox { get; set; }
    }

    public enum LightmapsMode
    {
        SeparateDirectional = 2
    }

    [Serializable]
    public sealed class LightmapData
    {
    }

    public sealed class LightProbes : Object
    {
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];

        public static LightmapsMode lightmapsMode { get; set; }

        public static LightProbes lightProbes { get; set; }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Nothing is drawn, so meshes are left as they are.</summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }

    public static class QualitySettings
    {
        private static int level;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
