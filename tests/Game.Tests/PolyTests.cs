/*
 * Checks that Poly.UpdateMesh turns an integer path, at 100 path units per world unit, into an
 * area in world units, collider points and a triangulated mesh. It also checks that UpdateMesh
 * returns false for a piece too small to keep, while still recording that piece's area.
 */
using System.Collections.Generic;
using ClipperLib;
using UnityEngine;
using Xunit;

public class PolyTests
{
    /// <summary>
    /// Poly gets a mesh filter, a renderer and a 2D polygon collider on its object before it is
    /// added, so the mesh and collider it writes to are in place.
    /// </summary>
    static Poly NewPoly()
    {
        GameObject go = new GameObject("Poly");
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        go.AddComponent<PolygonCollider2D>();
        return go.AddComponent<Poly>();
    }

    [Fact]
    public void UpdateMeshTakesThePathsAreaInWorldUnitsAndDropsTooSmallPieces()
    {
        using (new TestGame()) {
            Poly poly = NewPoly();
            // a 4 x 2 world-unit rectangle, in the units of scale 100
            List<IntPoint> path = new List<IntPoint> { new IntPoint(0, 0), new IntPoint(400, 0), new IntPoint(400, 200), new IntPoint(0, 200) };
            Assert.True(poly.UpdateMesh(path));
            Assert.Equal(8f, poly.area, 3);
            Assert.Equal(new Vector2(4f, 2f), poly.GetComponent<PolygonCollider2D>().points[2]);
            // A rectangle splits into two triangles, which gives six indices.
            Assert.Equal(6, poly.GetComponent<MeshFilter>().mesh.triangles.Length);

            List<IntPoint> sliver = new List<IntPoint> { new IntPoint(0, 0), new IntPoint(100, 0), new IntPoint(100, 10), new IntPoint(0, 10) };
            // The sliver is 1 x 0.1 world units, an area of 0.1, so UpdateMesh rejects it yet
            // still sets area to that value.
            Assert.False(poly.UpdateMesh(sliver));
            Assert.Equal(0.1f, poly.area, 3);
        }
    }
}
