/*
 * Defines a Colors enum whose members carry IdAttribute numbers, and a Mesh that keeps each added
 * vertex unchanged in one list and a working copy of it in a parallel list. Update rewrites the
 * copies through the Pose, and Project does the same and then divides by depth for perspective.
 * Draw and GetEdge read only the copies, so one of those two calls must run after the Transform
 * changes, before drawing.
 */
namespace SimpleEngineDotNet
{
    public enum Colors
    {
        [IdAttribute(2000000001u)]
        Red,

        [IdAttribute(2000000002u)]
        Green,

        [IdAttribute(2000000003u)]
        Blue,

        [IdAttribute(2000000004u)]
        Yellow,

        [IdAttribute(2000000005u)]
        Cyan,

        [IdAttribute(2000000006u)]
        Magenta,

        [IdAttribute(2000000007u)]
        White
    }
}

// A wireframe shape: points joined by edges, placed by a Pose and drawn through an IMeshWriter.
internal class Mesh
{
    /// <summary>
    /// Vertices exactly as they were given; neither Update nor Project changes them.
    /// </summary>
    private System.Collections.Generic.List<FloatCommandBase> vertices = new System.Collections.Generic.List<FloatCommandBase>();
    /// <summary>
    /// Parallel to vertices at the same index, holding the placed coordinates that edges and Draw
    /// use.
    /// </summary>
    private System.Collections.Generic.List<FloatCommandBase> points = new System.Collections.Generic.List<FloatCommandBase>();
    /// <summary>
    /// Each edge's First and Second are indices into points, so both must be below VertexCount.
    /// </summary>
    private System.Collections.Generic.List<CommandBase> edges = new System.Collections.Generic.List<CommandBase>();
    private Pose transform;

    public Mesh()
    {
        // Starting from the identity means Update leaves each point where it was added.
        transform.SetIdentity();
    }

    public Pose Transform
    {
        get { return transform; }
        set { transform = value; }
    }

    public uint VertexCount
    {
        get { return (uint)vertices.Count; }
    }

    public uint EdgeCount
    {
        get { return (uint)edges.Count; }
    }

    public void AddVertex(FloatCommandBase vertex)
    {
        vertices.Add(vertex);
        // A separate copy of the coordinates at the same index, so the point equals the vertex
        // until Update or Project runs.
        points.Add(new FloatCommandBase(vertex.X, vertex.Y, vertex.Z));
    }

    public void AddEdge(CommandBase edge)
    {
        edges.Add(edge);
    }

    // The vertex as it was added.
    public FloatCommandBase GetVertex(uint index)
    {
        return vertices[(int)index];
    }

    // The vertex after the last Update or Project.
    public FloatCommandBase GetPoint(uint index)
    {
        return points[(int)index];
    }

    public void GetEdge(uint index, out Vector from, out Vector to)
    {
        CommandBase edge = edges[(int)index];
        // Reads the placed points and not the added vertices, and the depth value is dropped.
        FloatCommandBase first = points[(int)edge.First];
        FloatCommandBase second = points[(int)edge.Second];
        from = new Vector(first.X, first.Y);
        to = new Vector(second.X, second.Y);
    }

    // Places the points by the Transform.
    public void Update()
    {
        for (int i = 0; i < vertices.Count; i++)
        {
            FloatCommandBase source = vertices[i];
            float x, y, z;
            transform.TransformPoint(source.X, source.Y, source.Z, out x, out y, out z);
            // The points are set through the list indexer, so FloatCommandBase is a reference
            // type, and any point returned earlier by GetPoint also shows the new values.
            points[i].X = x;
            points[i].Y = y;
            points[i].Z = z;
        }
    }

    // Places the points by the Transform, then in perspective seen from viewDistance
    // (addViewDistance: the Transform's depth is relative to the screen plane, not to the eye).
    public void Project(float viewDistance, bool addViewDistance)
    {
        // Each call restarts from the untransformed vertices, so repeated Project calls do not
        // compound.
        Update();
        for (int i = 0; i < points.Count; i++)
        {
            FloatCommandBase point = points[i];
            float depth = point.Z;
            if (addViewDistance)
            {
                depth += viewDistance;
            }
            // Clamps depth so that points at or behind the eye are neither divided by zero nor
            // flipped. For example, with viewDistance 10, addViewDistance true and Z -12, depth
            // becomes -2 and is clamped to 0.01, so an X of 1 becomes 1000.
            if (depth < 0.01f)
            {
                depth = 0.01f;
            }
            // With viewDistance 10 and Z 10, X stays the same when addViewDistance is false (depth
            // 10), and X is halved when it is true (depth 20).
            point.X = viewDistance * point.X / depth;
            point.Y = viewDistance * point.Y / depth;
        }
    }

    public void Draw(IMeshWriter writer, float alpha)
    {
        for (int i = 0; i < edges.Count; i++)
        {
            CommandBase edge = edges[i];
            FloatCommandBase first = points[(int)edge.First];
            FloatCommandBase second = points[(int)edge.Second];
            // Each edge receives only the placed X and Y of its two endpoints.
            edge.Draw(writer, first.X, first.Y, second.X, second.Y, alpha);
        }
        for (int i = 0; i < vertices.Count; i++)
        {
            // Each vertex draws itself at its placed position rather than at its own stored
            // coordinates.
            vertices[i].DrawAt(writer, points[i].X, points[i].Y, alpha);
        }
    }
}
