/*
 * Builds the mesh and the PolygonCollider2D of one soil piece from an integer outline,
 * triangulated by Triangulator. CreateMeshAt starts a piece as one grid square and applies its
 * texture. Later outlines go straight to UpdateMesh, which reuses the object's Mesh and reports
 * whether the piece is still big enough. CleanUp destroys that Mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using ClipperLib;

// A piece of soil: its outline in the units of GameManager's scale (100 to a world unit), the mesh
// drawn from it and the collider that the digging casts find (layer "soil").
public class Poly : MonoBehaviour {
	[HideInInspector]
	public List<IntPoint> path = new List<IntPoint>();
	[HideInInspector]
	public float area;

	private const float scale = 100f;
	private const float minArea = 0.5f;
	private Mesh mesh;

	public void CreateMeshAt(int x, int y, Texture2D texture)
	{
		// Side of a grid square in outline units: soilMultiple 2 gives 800 / 2 = 400 units, or 4
		// world units, so cell (1, 0) spans x 400 to 800.
		long size = (long)(scale * 8 / GameGlobals.soilMultiple);
		List<IntPoint> square = new List<IntPoint>(4);
		square.Add(new IntPoint(x * size, y * size));
		square.Add(new IntPoint((x + 1) * size, y * size));
		square.Add(new IntPoint((x + 1) * size, (y + 1) * size));
		square.Add(new IntPoint(x * size, (y + 1) * size));
		GetComponent<Renderer>().material.SetTexture("_MainTex", texture);
		UpdateMesh(square);
	}

	public bool UpdateMesh(List<IntPoint> newPath)
	{
		path = newPath;
		Vector2[] points = new Vector2[path.Count];
		Vector3[] vertices = new Vector3[path.Count];
		Vector2[] uv = new Vector2[path.Count];
		for (int i = 0; i < path.Count; i++) {
			points[i] = new Vector2(path[i].X / scale, path[i].Y / scale);
			vertices[i] = points[i];
			// The texture repeats every 8 world units in both directions.
			uv[i] = points[i] / 8f;
		}
		Triangulator triangulator = new Triangulator(points);
		int[] triangles = triangulator.Triangulate();
		// Abs keeps the area positive whatever sign Triangulator gives it for the outline's
		// winding.
		area = Mathf.Abs(triangulator.area);

		if (mesh == null) {
			mesh = new Mesh();
			GetComponent<MeshFilter>().mesh = mesh;
		}
		// Clear drops the old triangles first, so the new outline may have fewer vertices than the
		// old one.
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		GetComponent<PolygonCollider2D>().points = points;
		// True while at least 0.5 square world units remain; a 0.6 by 0.6 piece has 0.36 and gives
		// false.
		return area >= minArea;
	}

	public void CleanUp()
	{
		if (mesh != null) {
			Destroy(mesh);
			mesh = null;
		}
	}
}
