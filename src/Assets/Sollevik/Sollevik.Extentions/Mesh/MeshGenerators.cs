using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para> Class that provides procedural generation for meshes which are for example used for the instantiation of the multi-dimensional LOD. </para>
/// </summary>
public class MeshGenerators
{
    /// <summary>
    /// <para> Generates a rectangular (if the first and the second point are aligned vertially) using the height and width in local world position. </para>
    /// </summary>
    /// <param name="output">Mesh that is manipulated</param>
    /// <param name="StartPoint">First point of your line in local world position</param>
    /// <param name="EndPoint">Second point of your line in local world position</param>
    /// <param name="Width">Width of the generated line in units of the local worlds origin</param>
    /// <param name="Overlap">How much overlap without the edges is required? If chunks are not fully filling the gaps, then this is the parameter</param>
    public static void GenerateLine(ref Mesh output, Vector3 StartPoint, Vector3 EndPoint, float Width, float Overlap = 0)
    {
        // A null mesh is replaced by a new one that reaches the caller through ref; any other mesh
        // is refilled in place.
        if (output == null)
            output = new Mesh();

        // Clearing first keeps Unity from rejecting a new vertex array shorter than the indices
        // still held by the old triangles.
        output.Clear();

        Vector3 direction = EndPoint - StartPoint;
        // Overlap lengthens the strip at both ends along the line; e.g. start (0,0,0), end (2,0,0)
        // and Overlap 0.5 span x from -0.5 to 2.5.
        Vector3 overlapd = direction.normalized * Overlap;
        // Rotating 90 degrees about Z keeps the side offset in the XY plane. A direction along Z
        // stays parallel to itself, and equal start and end normalize to zero; either way the quad
        // has no area.
        Vector3 perpendicular = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * direction;
        perpendicular = perpendicular.normalized;

        Vector3[] vertices = new Vector3[4];
        // Width is applied on each side, so the strip is 2 × Width across; e.g. Width 1 gives 2
        // units.
        vertices[0] = StartPoint - overlapd - perpendicular * Width;
        vertices[1] = StartPoint - overlapd + perpendicular * Width;
        vertices[2] = EndPoint + overlapd + perpendicular * Width;
        vertices[3] = EndPoint + overlapd - perpendicular * Width;

        // U runs along the line, 0 at the start and 1 at the end, and V runs across it, in the
        // same order as the vertices.
        Vector2[] UV = new Vector2[4];
        UV[0] = new Vector2(0, 0);
        UV[1] = new Vector2(0, 1);
        UV[2] = new Vector2(1, 1);
        UV[3] = new Vector2(1, 0);

        int[] triangles = new int[6] { 0, 1, 2, 2, 3, 0 };

        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        output.vertices = vertices;
        output.uv = UV;
        output.triangles = triangles;
    }
    /// <summary>
    /// Builds a strip reaching Width to each side of points, with two vertices per point: point k
    /// owns vertices 2k and 2k+1, and the triangle indices below rely on that layout. transform is
    /// read only for Debug.DrawLine, so its position only shifts the debug lines.
    /// </summary>
    public static void GenerateCurve(ref Mesh output, Vector3[] points, float Width, Transform transform, bool closed = false)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> UV = new List<Vector2>();
        List<int> triangles = new List<int>();

        Vector3 curr_pos,next_pos, perp_next,perpendicular_1, perpendicular_2;
        next_pos = new Vector3();
        perp_next = new Vector3();
        perpendicular_2 = new Vector3();
        
        // closed survives only with two or more points whose first and last are equal under
        // Unity's approximate Vector3 ==. Otherwise both ends are built as open.
        if (points.Length < 2)
            closed = false;
        else if (points[0] != points[points.Length-1])
            closed = false;

        // With fewer than two points no vertices or triangles are added and the mesh is left
        // empty.
        if (points.Length > 1)
        {

            curr_pos = points[0];
            UV.Add(new Vector2(0, 0));
            UV.Add(new Vector2(0, 1));
            // This perpendicular comes from points[0] - points[1], the reverse of the later
            // segment direction. Each start branch therefore flips a sign to keep vertex 2k on the
            // same side as in the loop.
            perpendicular_1 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[0] - points[1]);

            if(closed && points.Length>2)
            {
                perp_next = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[points.Length-2] - points[points.Length - 1]);
                // The start pair uses the bisector of the closing and first segments, negated back
                // to the loop's side, so it meets the end pair built from the same two segments.
                perpendicular_2 = -(perpendicular_1 + perp_next).normalized;

                vertices.Add(curr_pos + perpendicular_2 * Width);
                vertices.Add(curr_pos - perpendicular_2 * Width);
            }
            else if(points.Length > 2)
            {
                // Perpendiculars are added without normalizing, so a longer segment pulls the
                // bisector toward its own normal.
                perp_next = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[1] - points[2]);
                var perp_point_1 = perpendicular_1.normalized;
                perpendicular_2 = (perpendicular_1 + perp_next).normalized;

                var offset = perpendicular_2 * Width;

                Debug.DrawLine(transform.position + curr_pos, transform.position + curr_pos + offset);
                Debug.DrawLine(transform.position + curr_pos, transform.position + curr_pos + perp_point_1);
                // Projecting the offset onto the first segment's unit normal squares the open end
                // to that segment. Its half-width becomes Width × cos of the angle between them;
                // e.g. 60 degrees gives Width × 0.5.
                var projected = Vector3.Dot(perp_point_1, offset) * perp_point_1;
                Debug.DrawLine(transform.position + curr_pos, transform.position + curr_pos + projected, Color.yellow);

                // Minus comes first because perp_point_1 points the reverse way.
                vertices.Add(curr_pos - projected);
                vertices.Add(curr_pos + projected);


            }
            else
            {
                // With two points the loop does not run, so the value set here is reused at the
                // far end.
                perpendicular_2 = perpendicular_1.normalized; // two points: one segment, its ends across it
                vertices.Add(curr_pos + perpendicular_2 * Width);
                vertices.Add(curr_pos - perpendicular_2 * Width);
            }
        }

        int index = 0;

        // Covers the interior points 1 to Length-2; the first and last points are handled in the
        // blocks before and after.
        for (int i = 1; i < points.Length - 1; i++)
        {
            curr_pos = points[i - 1];
            next_pos = points[i];
            Vector3 direction = next_pos - curr_pos;

            if(i<points.Length-1)
            {
                perp_next = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[i + 1] - next_pos);
            }

            perpendicular_1 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * direction;
            // The bisector is not divided by the cosine of the half turn, so at a bend the strip
            // measured square to each segment is narrower than 2 × Width. Two segments pointing
            // exactly opposite sum to zero, and both vertices land on the point.
            perpendicular_2 = (perpendicular_1 + perp_next).normalized;

            vertices.Add(next_pos + perpendicular_2 * Width);
            vertices.Add(next_pos - perpendicular_2 * Width);


            // U alternates 0 and 1 from point to point, starting with 0 at points[0]. The texture
            // runs forward along one segment and mirrored along the next.
            if (i % 2 == 0)
            {
                UV.Add(new Vector2(0, 0));
                UV.Add(new Vector2(0, 1));
            }
            else
            {
                UV.Add(new Vector2(1, 0));
                UV.Add(new Vector2(1, 1));
            }

            index = i;
            // Joins the pair of point i-1 (2i-2, 2i-1) to the pair of point i (2i, 2i+1); e.g. i =
            // 1 gives 1,0,2 and 2,3,1.
            triangles.Add(index + index - 1);
            triangles.Add(index + index - 2);
            triangles.Add(index + index);

            triangles.Add(index + index);
            triangles.Add(index + index + 1);
            triangles.Add(index + index - 1);
        }

        if(points.Length>1)
        {
            curr_pos = points[points.Length-2];
            next_pos = points[points.Length - 1];
            Vector3 direction = next_pos - curr_pos;
            perpendicular_1 = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * direction;
            if (closed)
            {
                // When closed, the last pair uses the same two segments as the first pair, so both
                // pairs sit on the seam point. They stay separate vertices, each with its own UV.
                perp_next = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[1] - points[0]);
                perpendicular_2 = (perpendicular_1 + perp_next).normalized;

                vertices.Add(next_pos + perpendicular_2 * Width);
                vertices.Add(next_pos - perpendicular_2 * Width);
            }
            else if(points.Length > 2)
            {
                // The neighbour here is the previous segment, oriented the same way as direction,
                // so unlike the start no sign flip is needed.
                perp_next = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * (points[points.Length - 2] - points[points.Length - 3]);
                var perp_point_main = perpendicular_1.normalized;
                perpendicular_2 = (perpendicular_1 + perp_next).normalized;

                var offset = perpendicular_2 * Width;

                Debug.DrawLine(transform.position + next_pos, transform.position + next_pos + offset);
                Debug.DrawLine(transform.position + next_pos, transform.position + next_pos + perp_point_main);
                var projected = Vector3.Dot(perp_point_main, offset) * perp_point_main;
                Debug.DrawLine(transform.position + next_pos, transform.position + next_pos + projected, Color.yellow);

                vertices.Add(next_pos + projected);
                vertices.Add(next_pos - projected);
            }
            else
            {
                // With two points perpendicular_2 still holds the start value, so both ends are
                // offset by the same vector.
                vertices.Add(next_pos + perpendicular_2 * Width);
                vertices.Add(next_pos - perpendicular_2 * Width);
            }

            // Same parity rule as in the loop, applied to the last point's index.
            if((points.Length-1) % 2 == 0)
            {
                UV.Add(new Vector2(0, 0));
                UV.Add(new Vector2(0, 1));
            }
            else
            {
                UV.Add(new Vector2(1, 0));
                UV.Add(new Vector2(1, 1));
            }
            // Same index pattern for the last segment; e.g. 3 points give 3,2,4 and 4,5,3.
            index = points.Length - 1;
            triangles.Add(index + index - 1);
            triangles.Add(index + index - 2);
            triangles.Add(index + index);

            triangles.Add(index + index);
            triangles.Add(index + index + 1);
            triangles.Add(index + index - 1);
        }


        // Vertices go in before triangles so the indices are checked against the new vertex count.
        output.SetVertices(vertices);
        output.SetUVs(0,UV);
        output.SetTriangles(triangles,0);
    }
    /// <summary>
    /// <para> Generates a circle sliced fixed in r=1 and the amount of samples to get from r=0 till r=1. The generated circle has the same transformation as the parent of  </para>
    /// </summary>
    /// <param name="output">Mesh that is manipulated</param>    
    /// <param name="Radius">Radius of the circle</param>
    /// <param name="VerticeCount">How many segments the circle shall have</param>
    public static void GenerateCircle(ref Mesh output, float Radius, int VerticeCount)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        // VerticeCount is clamped to 3–1000; fewer than 3 rim vertices enclose no area.
        if (VerticeCount < 3)
            VerticeCount = 3;

        if (VerticeCount > 1000)
            VerticeCount = 1000;

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> UV = new List<Vector2>();
        List<int> triangles = new List<int>();

        // Vertex 0 is the centre at UV (0.5, 0.5); every fan triangle starts from it.
        vertices.Add(new Vector3(0, 0, 0));
        UV.Add(new Vector2(0.5f, 0.5f));

        // The rim count follows from the running float sum reaching 360, not from an integer
        // counter; e.g. VerticeCount 4 gives step 90 and angles 0, 90, 180, 270.
        float step = 360f / VerticeCount;
        for (float step1 = 0; step1 < 360; step1 += step)
        {
            var pos = Sollevik.Core.Math.MathUtilities.kreisPosition(step1);

            vertices.Add(new Vector3(pos.x * Radius, pos.y * Radius, 0));
            // Maps each component -1 to 0 and 1 to 1; e.g. pos (1, 0) gives UV (1, 0.5).
            UV.Add((pos + new Vector2(1, 1)) / 2);
        }

        // Fan over consecutive rim vertices, with the triangle after the loop closing back to
        // vertex 1. Four rim vertices give (0,1,2), (0,2,3), (0,3,4), (0,4,1).
        for (int i = 1; i < vertices.Count - 1; i++)
        {
            triangles.Add(0);
            triangles.Add(i);
            triangles.Add(i + 1);
        }
        triangles.Add(0);
        triangles.Add(vertices.Count - 1);
        triangles.Add(1);


        output.SetVertices(vertices);
        output.SetUVs(0, UV);
        output.SetTriangles(triangles, 0);
    }
    /// <summary>
    /// <para>Generate a sliced circle in 360 segments, where one segment is removed.</para>
    /// </summary>
    /// <param name="output">Mesh that is manipulated</param>
    /// <param name="Radius">Radius of the circle</param>
    /// <param name="Segments">How many segments shouldn't be generated (Inverted generation)</param>
    /// <param name="StartAngle">Start index of the removed circle segment (360 degrees)</param>
    public static void GenerateSegment(ref Mesh output, float Radius, int Segments, int StartAngle = 0)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        // Segments 0 returns after Clear, leaving an empty mesh.
        if (Segments == 0)
            return;

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> UV = new List<Vector2>();
        List<int> triangles = new List<int>();

        vertices.Add(new Vector3(0, 0, 0));
        UV.Add(new Vector2(0.5f, 0.5f));

        // One rim vertex per whole step from StartAngle through StartAngle + Segments inclusive.
        // That gives Segments + 1 rim vertices and Segments triangles; e.g. Segments 90 gives 91
        // and 90. Negative Segments add no rim vertices and no triangles.
        for (float angle = StartAngle; angle <= Segments + StartAngle; angle++)
        {
            var pos = Sollevik.Core.Math.MathUtilities.kreisPosition(angle);
            vertices.Add(new Vector3(pos.x * Radius, pos.y * Radius, 0));
            UV.Add((pos + new Vector2(1, 1)) / 2);
        }

        // No closing triangle is added, so the fan stays open between its first and last rim
        // vertices.
        for (int i = 1; i < vertices.Count - 1; i++)
        {
            triangles.Add(0);
            triangles.Add(i);
            triangles.Add(i + 1);
        }

        output.SetVertices(vertices);
        output.SetUVs(0, UV);
        output.SetTriangles(triangles, 0);
    }
    /// <summary>
    /// <para> Generates a segmented 2D sliced quad that has one vertical fixed and the other in percentage. The output of triangles and uv has been changed to be used withing the iterpolation of the multi-dimensional LOD 3D mesh.</para>
    /// </summary>
    /// <param name="output">Mesh that is manipulated</param>    
    /// <param name="size">2D Size of the quad, must be in 2D. Z-Axis will be calculated automatically</param>
    /// <param name="Segmentation">Segmentation of the Y-Axis in percentage</param>
    public static void GenerateSegmentedQuad(ref Mesh output, Vector2 size, float Segmentation)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> UV = new List<Vector2>();
        List<int> triangles = new List<int>();

        // Same vertex order and triangles as GenerateQuad, with the top edge at -size.y/2 + size.y
        // × Segmentation; e.g. size (2, 4) and Segmentation 0.25 give y from -2 to -1.
        vertices.Add(new Vector3(-size.x / 2, -size.y / 2, 0));
        vertices.Add(new Vector3(-size.x / 2, -size.y / 2 + size.y * Segmentation, 0));
        vertices.Add(new Vector3(size.x / 2, -size.y / 2 + size.y * Segmentation, 0));
        vertices.Add(new Vector3(size.x / 2, -size.y / 2, 0));

        // V stops at Segmentation, so the texture is cropped rather than squashed. Segmentation 0
        // gives a zero-height quad.
        UV.Add(new Vector2(0, 0));
        UV.Add(new Vector2(0, Segmentation));
        UV.Add(new Vector2(1, Segmentation));
        UV.Add(new Vector2(1, 0));

        triangles.Add(0);
        triangles.Add(1);
        triangles.Add(2);

        triangles.Add(2);
        triangles.Add(3);
        triangles.Add(0);

        output.SetVertices(vertices);
        output.SetUVs(0, UV);
        output.SetTriangles(triangles, 0);
    }
    /// <summary>
    /// Generates a simple quad with one secant from left down to right upper edge.
    /// </summary>
    /// <param name="output">Mesh that is manipulated</param>    
    /// <param name="Width">Total width of the quad</param>
    /// <param name="Heigth">Total heigth of the quad</param>
    public static void GenerateQuad(ref Mesh output, float Width, float Heigth)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        Vector3[] vertices = new Vector3[4];
        // Centred on the origin in the XY plane; e.g. Width 2, Heigth 1 span x -1..1 and y
        // -0.5..0.5.
        vertices[0] = new Vector3(-Width/2, -Heigth/2, 0);
        vertices[1] = new Vector3(-Width/2, Heigth/2, 0);
        vertices[2] = new Vector3(Width/2, Heigth/2, 0);
        vertices[3] = new Vector3(Width/2, -Heigth/2, 0);

        Vector2[] UV = new Vector2[4];
        UV[0] = new Vector2(0, 0);
        UV[1] = new Vector2(0, 1);
        UV[2] = new Vector2(1,1);
        UV[3] = new Vector2(1,0);

        // Both triangles wind clockwise seen from negative Z, which Unity renders as the front;
        // the shared edge runs from vertex 0 to vertex 2.
        int[] triangles = new int[6] { 0, 1, 2, 2, 3, 0 };

        output.vertices = vertices;
        output.uv = UV;
        output.triangles = triangles;
    }
    /// <summary>
    /// <para>Generates a 6 sided cube with x,y and z dimension. This cube doesn't have a wrap around UV.</para>
    /// </summary>
    /// <param name="output">Mesh that is manipulated</param>    
    /// <param name="x">Width of the cube</param>
    /// <param name="y">Height of the cube</param>
    /// <param name="z">Depth of the cube</param>
    public static void GenerateCube(ref Mesh output, float x, float y, float z)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        // Half sizes centre the cube on the origin; e.g. x 2 puts faces at x = -1 and x = 1.
        float x2 = x / 2;
        float y2 = y / 2;
        float z2 = z / 2;

        // Each face has four vertices of its own (24 in all), so corners are not shared and every
        // face gets its own UVs. Triangles address faces by blocks starting at 0, 4, 8, 12, 16 and
        // 20, so reordering a block means reindexing.
        Vector3[] vertices =new Vector3[]{
                 // Bottom
                new Vector3(-x2, -y2, -z2),
                new Vector3(-x2,  y2, -z2),
                new Vector3(x2,  y2, -z2),
                new Vector3(x2, -y2, -z2),

                // Left
                new Vector3(-x2, -y2,  z2),
                new Vector3(-x2,  y2,  z2),
                new Vector3(x2,  y2,  z2),
                new Vector3(x2, -y2,  z2),

                // Front
                new Vector3(-x2, -y2, -z2),
                new Vector3(-x2, -y2,  z2),
                new Vector3(-x2,  y2,  z2),
                new Vector3(-x2,  y2, -z2),

                // Back
                new Vector3(x2, -y2, -z2),
                new Vector3(x2, -y2,  z2),
                new Vector3(x2,  y2,  z2),
                new Vector3(x2,  y2, -z2),

                // Top
                new Vector3(-x2, -y2, -z2),
                new Vector3(-x2, -y2,  z2),
                new Vector3(x2, -y2,  z2),
                new Vector3(x2, -y2, -z2),

                // Right
                new Vector3(-x2,  y2, -z2),
                new Vector3(-x2,  y2,  z2),
                new Vector3(x2,  y2,  z2),
                new Vector3(x2,  y2, -z2),
                
            };

        Vector2[] uv = new Vector2[]{
                // Bottom
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),
                new Vector2(1, 1),
                new Vector2(1, 0.0f),                                

                // Left
                new Vector2(1, 1),
                new Vector2(1, 0.0f),
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),

                // Front
                new Vector2(1, 1),
                new Vector2(0.0f, 1),
                new Vector2(0.0f, 0.0f),
                new Vector2(1, 0.0f),

                // Back
                new Vector2(0.0f, 0.0f),
                new Vector2(1, 0.0f),
                new Vector2(1, 1),
                new Vector2(0.0f, 1),

                // Top
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),
                new Vector2(1, 1),
                new Vector2(1, 0.0f),

                // Right
                new Vector2(1, 1),
                new Vector2(1, 0.0f),
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),
                
            }; 

        int[] triangles =new int[]{
                // Bottom
                0, 1, 2,
                2, 3, 0,

                // Left
                6, 5, 4,
                4, 7, 6,

                // Front
                8, 9, 10,
                10, 11, 8,

                // Back
                14, 13, 12,
                12, 15, 14,

                // Top
                18, 17, 16,
                16, 19, 18,

                // Right
                20, 21, 22,
                22, 23, 20,
                
         };

        output.vertices = vertices;
        output.uv = uv;
        output.triangles = triangles;
    }
    /// <summary>
    /// <para>Add an offset to the generation of the cube</para>
    /// </summary>
    public static void GenerateCube(ref Mesh output, float x, float y, float z, Vector3 offset)
    {
        if (output == null)
            output = new Mesh();

        output.Clear();

        float x2 = x / 2;
        float y2 = y / 2;
        float z2 = z / 2;

        Vector3[] vertices = new Vector3[]{
                 // Bottom
                new Vector3(-x2, -y2, -z2),
                new Vector3(-x2,  y2, -z2),
                new Vector3(x2,  y2, -z2),
                new Vector3(x2, -y2, -z2),

                // Left
                new Vector3(-x2, -y2,  z2),
                new Vector3(-x2,  y2,  z2),
                new Vector3(x2,  y2,  z2),
                new Vector3(x2, -y2,  z2),

                // Front
                new Vector3(-x2, -y2, -z2),
                new Vector3(-x2, -y2,  z2),
                new Vector3(-x2,  y2,  z2),
                new Vector3(-x2,  y2, -z2),

                // Back
                new Vector3(x2, -y2, -z2),
                new Vector3(x2, -y2,  z2),
                new Vector3(x2,  y2,  z2),
                new Vector3(x2,  y2, -z2),

                // Top
                new Vector3(-x2, -y2, -z2),
                new Vector3(-x2, -y2,  z2),
                new Vector3(x2, -y2,  z2),
                new Vector3(x2, -y2, -z2),

                // Right
                new Vector3(-x2,  y2, -z2),
                new Vector3(-x2,  y2,  z2),
                new Vector3(x2,  y2,  z2),
                new Vector3(x2,  y2, -z2),
                
            };

        // The offset is added after the corners are built, so x, y and z keep their size meaning
        // and only the centre moves.
        for (int i = 0; i < vertices.Length; i++)
            vertices[i] += offset; 

        Vector2[] uv = new Vector2[]{
                // Bottom
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),
                new Vector2(1, 1),
                new Vector2(1, 0.0f),                                

                // Left
                new Vector2(1, 1),
                new Vector2(1, 0.0f),
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),

                // Front
                new Vector2(1, 1),
                new Vector2(0.0f, 1),
                new Vector2(0.0f, 0.0f),
                new Vector2(1, 0.0f),

                // Back
                new Vector2(0.0f, 0.0f),
                new Vector2(1, 0.0f),
                new Vector2(1, 1),
                new Vector2(0.0f, 1),

                // Top
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),
                new Vector2(1, 1),
                new Vector2(1, 0.0f),

                // Right
                new Vector2(1, 1),
                new Vector2(1, 0.0f),
                new Vector2(0.0f, 0.0f),
                new Vector2(0.0f, 1),
                
            };

        int[] triangles = new int[]{
                // Bottom
                0, 1, 2,
                2, 3, 0,

                // Left
                6, 5, 4,
                4, 7, 6,

                // Front
                8, 9, 10,
                10, 11, 8,

                // Back
                14, 13, 12,
                12, 15, 14,

                // Top
                18, 17, 16,
                16, 19, 18,

                // Right
                20, 21, 22,
                22, 23, 20,
                
         };

        output.vertices = vertices;
        output.uv = uv;
        output.triangles = triangles;
        // RecalculateNormals needs both vertices and triangles, so it runs last.
        output.RecalculateNormals();
    }
    /// <summary>
    /// <para>Combine multiple meshes into one.</para>
    /// </summary>
    /// <param name="output">Output mesh</param>    
    /// <param name="Meshes">Meshes without dublications.</param>
    /// <param name="Additive">Apply the output mesh into the input combination if..</param>
    public static void CombineMesh(ref Mesh output, Mesh[] Meshes, bool Additive = false)
    {
        // Additive reserves one extra slot at the end for the current output.
        CombineInstance[] CombineMeshes;

        if (Additive)
            CombineMeshes = new CombineInstance[Meshes.Length + 1];
        else
            CombineMeshes = new CombineInstance[Meshes.Length];

        for (int i = 0; i < Meshes.Length; i++)
        {
            CombineMeshes[i].mesh = Meshes[i];
            // Identity transforms combine every mesh in its own local coordinates, with no
            // placement applied.
            CombineMeshes[i].transform = Matrix4x4.identity;
        }

        // The null check comes before the Additive slot is filled, so that slot never holds null;
        // a null output adds an empty mesh.
        if (output == null)
            output = new Mesh();

        if (Additive)
        {
            CombineMeshes[CombineMeshes.Length - 1].mesh = output;
            CombineMeshes[CombineMeshes.Length - 1].transform = Matrix4x4.identity;
            // A new mesh receives the result so the old output, now an input, is not cleared
            // before being read. The caller's ref then points at the new mesh.
            output = new Mesh();
        }

        // Without Additive the given output is cleared first, so it must not also appear in
        // Meshes.
        output.Clear();
        output.CombineMeshes(CombineMeshes);
    }
}
