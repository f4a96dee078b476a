/*
 * Draws one payline's cell mask as a tinted quad mesh that fits inside a backing sprite, labels it
 * with the payline's index, and can add grid lines over it. Init must run before AddGrid because
 * it records the mask's column and row counts and a bounds box. AddGrid divides that box's size
 * into cells around LayoutRoot's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.FastLineRenderer;
using Engine;
using UnityEngine;

public class AutoPaylineElement : MonoBehaviour
{
    public tk2dTextMesh TextCount;
    public GameObject LayoutRoot;
    public tk2dSlicedSprite Backing;

    /// <summary>
    /// Unit-square corners in cell units, ordered bottom-left, bottom-right, top-left, top-right;
    /// the switch in Init depends on this order.
    /// </summary>
    private static readonly Vector3[] corners = new[]
    {
        new Vector3(0, 0),
        new Vector3(1, 0),
        new Vector3(0, 1),
        new Vector3(1, 1),
    };

    /// <summary>
    /// Set by Init to 80% of the backing's size; AddGrid reads only its size and extents.
    /// </summary>
    private Bounds m_bounds;
    private int m_width;
    private int m_height;

    public Bounds Bounds
    {
        get { return Backing.GetComponent<MeshRenderer>().bounds; }
    }

    public void Init(Payline payline, Color color)
    {
        var bds = Util.CalculateBounds(Backing);
        m_width = payline.Mask.Count;
        // Mask is indexed column then row, so it needs at least one column, and every column needs
        // at least m_height entries.
        m_height = payline.Mask[0].Count;
        TextCount.text = payline.Index.ToString();

        // Create the mesh
        var mesh = new Mesh();
        LayoutRoot.GetComponent<MeshFilter>().mesh = mesh;
        mesh.name = "Payout " + payline.Index;

        var vertices = new List<Vector3>();
        var colors = new List<Color>();
        var points = new Dictionary<Vector3, int>();
        var uv = new List<Vector2>();
        var normals = new List<Vector4>();

        const int length = 6;
        var triangles = new List<int>();
        var normal = new Vector4(1, 0, 0, -1);
        var temp = new int[length];

        // World size of one cell, chosen so the whole grid fills 80% of the backing in each
        // direction.
        var scale = new Vector2(bds.size.x / m_width * 0.8f, bds.size.y * 0.8f / m_height);
        // Grid midpoint in cell units; subtracting it centers the mesh. Example: a 5x3 mask gives
        // (2.5, 1.5), so cell (0,0)'s bottom-left corner becomes (-2.5, -1.5).
        var center = new Vector3(m_width / 2f, m_height / 2f, 0f);

        m_bounds = new Bounds(center, bds.size * 0.8f);

        for (var m = 0; m < m_width; m++)
        {
            for (var n = 0; n < m_height; n++)
            {
                // The row index is flipped so mask row 0 lands at the top of the mesh while n
                // counts up from the bottom.
                if (!payline.Mask[m][m_height - n - 1])
                {
                    continue;
                }

                for (var h = 0; h < corners.Length; h++)
                {
                    var vDelta = corners[h] - center;
                    var vec = new Vector3(m, n) + vDelta;

                    // Corners shared by neighbouring lit cells are added once and then reused
                    // through the dictionary.
                    if (!points.ContainsKey(vec))
                    {
                        points.Add(vec, vertices.Count);
                        var pos = new Vector3(vec.x * scale.x, vec.y * scale.y, vec.z);
                        vertices.Add(pos);
                        colors.Add(color);
                        uv.Add(new Vector2(vec.x / m_width, vec.y / m_height));
                        normals.Add(normal);
                    }

                    // Fills temp as top-left, bottom-right, bottom-left, then top-right,
                    // bottom-right, top-left. These are two triangles with the same winding that
                    // cover the cell. All four corners are visited, so every slot is overwritten
                    // before temp is appended.
                    switch (h)
                    {
                        case 0:
                            temp[2] = points[vec];
                            break;
                        case 1:
                            temp[1] = points[vec];
                            temp[4] = points[vec];
                            break;
                        case 2:
                            temp[0] = points[vec];
                            temp[5] = points[vec];
                            break;
                        case 3:
                            temp[3] = points[vec];
                            break;
                    }
                }

                triangles.AddRange(temp);
            }
        }

        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.tangents = normals.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.colors = colors.ToArray();
        mesh.RecalculateNormals();
    }

    public void AddGrid(FastLineRendererProperties props, FastLineRenderer gridRenderer)
    {
        var root = LayoutRoot.transform.position;
        var z = root.z;

        var localBounds = m_bounds;

        var maskSize = localBounds.size;
        var xIncrement = maskSize.x / m_width;
        var yIncrement = maskSize.y / m_height;

        var right = root.x + localBounds.extents.x;
        var top = root.y + localBounds.extents.y;
        var left = root.x - localBounds.extents.x;
        var bottom = root.y - localBounds.extents.y;

        // Each vertical line spans bottom to top at a column boundary, from left through right,
        // and the inner loop lays horizontal lines at each row boundary.
        for (var x = 0; x < m_width + 1; x++)
        {
            var remain = x * xIncrement;

            props.Start = new Vector3(left + remain, bottom, z);
            props.End = new Vector3(left + remain, top, z);
            gridRenderer.AddLine(props, false, false);

            for (var y = 0; y < m_height + 1; y++)
            {
                var yRemain = y * yIncrement;

                props.Start = new Vector3(left, bottom + yRemain, z);
                props.End = new Vector3(right, bottom + yRemain, z);
                gridRenderer.AddLine(props, true, true);
            }
        }
    }
}
