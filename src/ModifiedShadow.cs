using System.Collections.Generic;
using UnityEngine.UI;

using UnityEngine;

/// <summary>
/// Shadow whose mesh pass hands the vertex stream to ModifyVertices, which subclasses override to
/// add their effect.
/// </summary>
public class ModifiedShadow : Shadow
{
	public ModifiedShadow()
	{}

	/// <summary>
	/// Adds the shadow effect to the given list of UIVertices.
	/// </summary>
	/// <param name="verts">The given list of UIVertices.</param>
	/// <param name="color">Color to use for the shadow effect.</param>
	/// <param name="start">The starting point of the UIVertices list to create the shadow.</param>
	/// <param name="end">The ending point of the UIVertices list to add shadow too.</param>
	/// <param name="x">X coordinate of the shadow effect.</param>
	/// <param name="y">Y coordinate of the shadow effect.</param>
	protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
	{
		UIVertex vt;

		// Copies are appended, so capacity grows by end - start; reserving it first avoids
		// repeated reallocation.
		var neededCpacity = verts.Count + end - start;
		if (verts.Capacity < neededCpacity)
			verts.Capacity = neededCpacity;

		for (int i = start; i < end; ++i)
		{
			// The original is appended unchanged and the slot at i becomes the offset, recoloured
			// shadow, so shadows draw beneath the text.
			vt = verts[i];
			verts.Add(vt);

			var v = vt.position;
			v.x += x;
			v.y += y;
			vt.position = v;

			var newColor = color;
			if (useGraphicAlpha)
				newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
			vt.color = newColor;
			verts[i] = vt;
		}
	}

	/// <summary>
	/// Modifies the mesh.
	/// </summary>
	/// <param name="vh">A helper class that provides an interface into UIGeometry.</param>
	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
			return;

		var verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);
		ModifyVertices(verts);

		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}

	public virtual void ModifyVertices(List<UIVertex> verts)
	{}
}
