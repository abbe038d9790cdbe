// Stand-in for the Unity engine: UIVertex, VertexHelper and the mesh effects (Shadow); no mesh is ever drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI mesh as vertices and triangle indices.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        /// <summary>Writes the mesh as a triangle list: three vertices per triangle.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in indices)
            {
                stream.Add(vertices[index]);
            }
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = vertices.Count;
            vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++)
            {
                indices.Add(start + i);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    // The game imports this namespace without using a type from it.
    internal static class ImportedNamespace
    {
    }
}

/// <summary>Outline drawn as copies of the graphic around a circle; only its settings are kept.</summary>
public class CircleOutline : UnityEngine.UI.Shadow
{
}
