/*
 * Builds a flat rectangular mesh on the XY plane, with one vertex per grid corner laid out row by
 * row and two triangles per cell. The constructor only stores sizes, and GetMesh returns null
 * until Generate has run.
 */
using UnityEngine;

public class CMeshGrid
{
    int _xSize;
    int _ySize;
    float _cellWidth;
    float _cellHeight;

    Vector3[] _vertices;
    Mesh _mesh;

    public CMeshGrid(int aXSize, int aYSize, float aCellWidth, float aCellHeight)
    {
        _xSize = aXSize;
        _ySize = aYSize;
        _cellHeight = aCellHeight;
        _cellWidth = aCellWidth;
    }

    public void Generate()
    {
        _mesh = new Mesh();
        _mesh.name = "Procedural Grid";

        // A grid of x by y cells has x+1 by y+1 corners, so 2 by 1 cells give 6 vertices.
        _vertices = new Vector3[(_xSize + 1) * (_ySize + 1)];
        Vector2[] UVs = new Vector2[_vertices.Length];
        Vector4[] tangents = new Vector4[_vertices.Length];
        Vector4 tangent = new Vector4(1f, 0f, 0f, -1f);
        Color[] colors = new Color[_vertices.Length];

        for (int i = 0, y = 0; y <= _ySize; y++)
        {
            for (int x = 0; x <= _xSize; x++, i++)
            {
                float posX = x * _cellWidth;
                float posY = y * _cellHeight;

                _vertices[i] = new Vector3(posX, posY);
                // UVs run from 0 to 1 across the whole grid.
                UVs[i] = new Vector2(posX / (_xSize * _cellWidth), posY / (_ySize * _cellHeight));
                tangents[i] = tangent;
                colors[i] = Color.white;
            }
        }

        _mesh.vertices = _vertices;
        _mesh.uv = UVs;
        _mesh.tangents = tangents;
        _mesh.colors = colors;

        int[] triangles = new int[_xSize * _ySize * 6];

        // The extra vi++ per row skips the row's last vertex, which has no cell to its right. The
        // cell at vi uses vi, the vertex above and their right neighbours, giving triangles 0, 3,
        // 1 and 1, 3, 4 when xSize is 2.
        for (int ti = 0, vi = 0, y = 0; y < _ySize; y++, vi++)
        {
            for (int x = 0; x < _xSize; x++, ti += 6, vi++)
            {
                triangles[ti] = vi;
                triangles[ti + 3] = triangles[ti + 2] = vi + 1;
                triangles[ti + 4] = triangles[ti + 1] = vi + _xSize + 1;
                triangles[ti + 5] = vi + _xSize + 2;
            }
        }

        _mesh.triangles = triangles;
        _mesh.RecalculateNormals();
    }

    public Mesh GetMesh()
    {
        return _mesh;
    }
}
