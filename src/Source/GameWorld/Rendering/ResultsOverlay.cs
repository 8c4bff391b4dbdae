/// <summary>
/// Draws the results overlay: projects 2D world points through a simple perspective and writes
/// lines, dots, rectangles, medal meshes and text to an IMeshWriter or ISpriteBatch. Most draw
/// methods first subtract the shared origin, then divide by a depth built from ViewDistance, the
/// shared tilt and any per-call depth, and fade alpha by tilt through ScaleToPixels. SetOrigin or
/// Translate, Tilt and AnchorSegment are plain state read on every call, so they must be set before
/// drawing a frame. The constructor builds one sparkle mesh per Medal value, and DrawMedal reuses
/// these meshes, overwriting their transform on each call.
/// </summary>
internal class ResultsOverlay : IRenderContext
{
    private const float CompactFadeDistance = 8f;
    private const float DefaultFadeDistance = 16f;
    private const float CornerCount = 6f;
    private const float FullFadeDistance = 30f;
    private const float MarkerSize = 4f;
    private const float BannerHeight = 30f;
    private const float GridSpacing = 5f;
    private const float LineWidth = 2f;
    private const float RingSegments = 6f;
    /// <summary>
    /// Angle in degrees that each pointer arm is turned away from the pointer's own direction, one
    /// arm each way, giving a three-pronged pointer.
    /// </summary>
    private const float PointerAngle = 120f;
    public const float ScaleStep = 5f;
    public const float HalfScale = 0.5f;
    private float originX;
    private float originY;
    /// <summary>
    /// Tilt acts as a camera offset along depth: projection divides by ViewDistance minus tilt plus
    /// the call's depth. When both tilt and depth are zero, projection only subtracts the origin
    /// and leaves alpha untouched.
    /// </summary>
    private float tilt;
    /// <summary>
    /// When true, ScaleToPixels fades a value linearly to zero as tilt moves from zero toward
    /// MinimumDepth or MaximumDepth. When false, values pass through unchanged.
    /// </summary>
    private bool fadeWithTilt;
    /// <summary>
    /// Screen-space offset added after projection in DrawBox and DrawLabel. Any nonzero length also
    /// doubles their alpha and halves their width or scale.
    /// </summary>
    private Vector anchorSegment;
    /// <summary>
    /// Six unit corners used by DrawActorPair, scaled by the box's half-width and half-height
    /// around its centre.
    /// </summary>
    private System.Collections.Generic.List<Vector> hexagonCorners;
    /// <summary>
    /// One mesh per Medal value, filled by the constructor. The constructor checks the count so
    /// that DrawMedal can look up any value.
    /// </summary>
    private System.Collections.Generic.Dictionary<RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal, Mesh> medalMeshes;
    /// <summary>
    /// Tilt range for ScaleToPixels: tilt -250 gives (-500 + 250) / -500 = 0.5, tilt 45 gives (90 -
    /// 45) / 90 = 0.5, and at or past either end the value becomes 0.
    /// </summary>
    public const float MinimumDepth = -500f;
    public const float MaximumDepth = 90f;
    /// <summary>
    /// Start of the pointer fade: 8 with touch controls, else 16. Below it GetFadeFactor is 0 and
    /// DrawPointer draws only the glow, with no pointer head or arms.
    /// </summary>
    private float FadeStartDistance { get { return GameEngine.Instance.Settings.TouchControls ? CompactFadeDistance : DefaultFadeDistance; } }
    public ResultsOverlay(bool fadeWithTilt)
    {
        this.fadeWithTilt = fadeWithTilt;
        // Corner i starts at i * 60 degrees on the unit circle. Corners 1 and 2 then have X forced
        // to 1, and corners 4 and 5 have X forced to -1.
        this.hexagonCorners = new System.Collections.Generic.List<Vector>(6);
        for (int i = 0; i < 6; i++)
        {
            Vector corner = new Vector();
            corner.SetPolar((float)i * 60f, 1f);
            if (i == 1 || i == 2)
            {
                corner.X = 1f;
            }
            if (i == 4 || i == 5)
            {
                corner.X = -1f;
            }
            this.hexagonCorners.Add(corner);
        }
        // Capacity is the number of Medal values, matching the one-mesh-per-value rule checked
        // below.
        this.medalMeshes = new System.Collections.Generic.Dictionary<RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal, Mesh>(System.Enum.GetValues(typeof(RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal)).Length);
        Mesh noneMesh = new Mesh();
        // The four medal meshes share the first two shape values and differ only in the index and
        // tuning arguments passed to BuildSparkShape.
        MedalSparkle.BuildSparkShape(noneMesh, 0.5f, 0.25f, 6u, FixedValues.Instance.Tuning03, 7u, FixedValues.Instance.Tuning07);
        medalMeshes.Add(RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None, noneMesh);
        Mesh bronzeMesh = new Mesh();
        MedalSparkle.BuildSparkShape(bronzeMesh, 0.5f, 0.25f, 16u, FixedValues.Instance.Tuning03, 17u, FixedValues.Instance.Tuning07);
        medalMeshes.Add(RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Bronze, bronzeMesh);
        Mesh silverMesh = new Mesh();
        MedalSparkle.BuildSparkShape(silverMesh, 0.5f, 0.25f, 14u, FixedValues.Instance.Tuning02, 15u, FixedValues.Instance.Tuning06);
        medalMeshes.Add(RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver, silverMesh);
        Mesh goldMesh = new Mesh();
        MedalSparkle.BuildSparkShape(goldMesh, 0.5f, 0.25f, 12u, FixedValues.Instance.Tuning01, 13u, FixedValues.Instance.Tuning05);
        medalMeshes.Add(RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Gold, goldMesh);
        // Guard: if a Medal value is added without a mesh here, construction throws instead of
        // DrawMedal silently falling back to the None mesh.
        if (System.Enum.GetValues(typeof(RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal)).Length != medalMeshes.Count)
        {
            throw new System.ApplicationException(StringTable.Get(10687));
        }
    }
    /// <summary>
    /// Replaces the origin outright; Translate moves it relative to its current value. Both affect
    /// every later projection, and DrawGrid.
    /// </summary>
    public void SetOrigin(float x, float y)
    {
        this.originX = x;
        this.originY = y;
    }
    public float OriginX { get { return this.originX; } } // X offset
    public float OriginY { get { return this.originY; } } // Y offset
    public void Translate(float dx, float dy)
    {
        this.originX += dx;
        this.originY += dy;
    }
    /// <summary>
    /// Fixed focal distance. With tilt 0 and depth 0 nothing is scaled. With tilt 50 the divisor is
    /// 50, so coordinates are doubled.
    /// </summary>
    public float ViewDistance { get { return 100f; } }
    public float Tilt { get { return this.tilt; }
        set { this.tilt = value; }
    }
    public Vector AnchorSegment { get { return this.anchorSegment; }
        set { this.anchorSegment = value; }
    }
    /// <summary>
    /// Maps a touch back from overlay space by adding the origin, the reverse of the origin
    /// subtraction in Project. It does not undo perspective. Optional snapping rounds all four
    /// coordinates to multiples of GridSpacing.
    /// </summary>
    public TouchState ToScreen(TouchState touch, bool snapToGrid = false)
    {
        TouchState result = touch;
        result.StartX += this.originX;
        result.StartY += this.originY;
        result.EndX += this.originX;
        result.EndY += this.originY;
        if (snapToGrid)
        {
            result.StartX = this.SnapToGrid(result.StartX);
            result.StartY = this.SnapToGrid(result.StartY);
            result.EndX = this.SnapToGrid(result.EndX);
            result.EndY = this.SnapToGrid(result.EndY);
        }
        return result;
    }
    /// <summary>
    /// Same projection as Project, but it also passes alpha through ScaleToPixels. Both happen only
    /// when tilt or depth is nonzero.
    /// </summary>
    private void ProjectFaded(ref float x, ref float y, ref float alpha)
    {
        this.ProjectFaded(0f, ref x, ref y, ref alpha);
    }
    private void ProjectFaded(float depth, ref float x, ref float y, ref float alpha)
    {
        x = x - this.originX;
        y = y - this.originY;
        if (this.tilt != 0f || depth != 0f)
        {
            // The call's depth is added to the view distance reduced by tilt. Example: depth 0,
            // tilt 20 gives a divisor of 80, so x = 40 becomes 100 * 40 / 80 = 50.
            depth = depth + (this.ViewDistance - this.tilt);
            x = this.ViewDistance * x / depth;
            y = this.ViewDistance * y / depth;
            // The fade depends only on tilt, not on the point or the depth, so every point drawn
            // under the same tilt gets the same factor.
            alpha = this.ScaleToPixels(alpha);
        }
    }
    /// <summary>
    /// Scales any value, used here for alpha, by the tilt fade described at MinimumDepth and
    /// MaximumDepth. Tilt exactly 0, or fadeWithTilt false, returns the value unchanged.
    /// </summary>
    public float ScaleToPixels(float value)
    {
        if (this.fadeWithTilt)
        {
            if (this.tilt < 0f)
            {
                if (this.tilt <= MinimumDepth)
                {
                    value = 0f;
                }
                else
                {
                    value = value * (MinimumDepth - this.tilt) / MinimumDepth;
                }
            }
            else if (this.tilt > 0f)
            {
                if (this.tilt >= MaximumDepth)
                {
                    value = 0f;
                }
                else
                {
                    value = value * (MaximumDepth - this.tilt) / MaximumDepth;
                }
            }
        }
        return value;
    }
    public void Project(ref float x, ref float y)
    {
        this.Project(0f, ref x, ref y);
    }
    /// <summary>
    /// Perspective divide with no alpha change. Positive depth grows the divisor and pulls points
    /// toward the origin; negative depth shrinks it and pushes them outward.
    /// </summary>
    public void Project(float depth, ref float x, ref float y)
    {
        x = x - this.originX;
        y = y - this.originY;
        if (this.tilt != 0f || depth != 0f)
        {
            depth = depth + (this.ViewDistance - this.tilt);
            x = this.ViewDistance * x / depth;
            y = this.ViewDistance * y / depth;
        }
    }
    /// <summary>
    /// True whenever any tilt is set, positive or negative.
    /// </summary>
    public bool IsReady { get { return this.tilt != 0f; } }
    /// <summary>
    /// Soft dot at a faint 0.1 alpha, faded by tilt, drawn 2.75 times the given size.
    /// </summary>
    public void DrawShadow(IMeshWriter writer, float x, float y, float size)
    {
        float alpha = 0.1f;
        this.ProjectFaded(ref x, ref y, ref alpha);
        writer.WriteDot(4u, x, y, size * 2.75f, new Rgba(1f, 1f, 1f, alpha));
    }
    /// <summary>
    /// Draws four concentric dots. The first two grow with intensity; the last two grow with spread
    /// = peak - intensity. Only the core alpha passes through ScaleToPixels; the other three use
    /// raw intensity values. Example: intensity 0.4 and peak 1 give spread 0.6, so the inner dot is
    /// size * 3.2 and the outer dot is size * 6.6.
    /// </summary>
    public void DrawRect(IMeshWriter writer, float x, float y, float size, float intensity, float peak)
    {
        float coreAlpha = 0f + intensity * 0.75f;
        float haloAlpha = 0f + intensity * 1f;
        float innerAlpha = intensity * 0.5f;
        float outerAlpha = intensity * 0.075f;
        float spread = peak - intensity;
        this.ProjectFaded(ref x, ref y, ref coreAlpha);
        writer.WriteDot(2u, x, y, size * 2.5f * (1f + intensity * 0.15f), new Rgba(1f, 1f, 1f, coreAlpha));
        writer.WriteDot(3u, x, y, size * 3.5f * (1f + intensity * 0.5f), new Rgba(0f, 1f, 1f, haloAlpha));
        writer.WriteDot(4u, x, y, size * (2f + 2f * spread), new Rgba(0.5f, 1f, 1f, innerAlpha));
        writer.WriteDot(4u, x, y, size * (3f + 6f * spread), new Rgba(1f, 1f, 1f, outerAlpha));
    }
    /// <summary>
    /// Alpha is faded via the first endpoint only; the second endpoint uses Project, which applies
    /// the same tilt factor anyway.
    /// </summary>
    public void DrawSprite(IMeshWriter writer, uint sprite, float x1, float y1, float x2, float y2, float width)
    {
        float alpha = 1f;
        this.ProjectFaded(ref x1, ref y1, ref alpha);
        this.Project(ref x2, ref y2);
        writer.WriteLine(sprite, x1, y1, x2, y2, width, new Rgba(alpha));
    }
    public void DrawIcon(IMeshWriter writer, uint sprite, float x, float y, float size)
    {
        float alpha = 1f;
        this.ProjectFaded(ref x, ref y, ref alpha);
        writer.WriteDot(sprite, x, y, size, new Rgba(alpha));
    }
    public void DrawSprite(IMeshWriter writer, uint sprite, float x1, float y1, float x2, float y2, float width, Rgba color)
    {
        float alpha = color.AlphaFraction;
        this.ProjectFaded(ref x1, ref y1, ref alpha);
        this.Project(ref x2, ref y2);
        color = new Rgba(color.RedFraction, color.GreenFraction, color.BlueFraction, alpha);
        writer.WriteLine(sprite, x1, y1, x2, y2, width, color);
    }
    /// <summary>
    /// Both end colours keep their own alpha but are faded by the same tilt factor, because
    /// ScaleToPixels ignores position.
    /// </summary>
    public void DrawSprite(IMeshWriter writer, uint sprite, float x1, float y1, float x2, float y2, float width, Rgba startColor, Rgba endColor)
    {
        float startAlpha = startColor.AlphaFraction;
        float endAlpha = endColor.AlphaFraction;
        this.ProjectFaded(ref x1, ref y1, ref startAlpha);
        this.ProjectFaded(ref x2, ref y2, ref endAlpha);
        startColor = new Rgba(startColor.RedFraction, startColor.GreenFraction, startColor.BlueFraction, startAlpha);
        endColor = new Rgba(endColor.RedFraction, endColor.GreenFraction, endColor.BlueFraction, endAlpha);
        writer.WriteLine(sprite, x1, y1, x2, y2, width, startColor, endColor);
    }
    public void DrawIcon(IMeshWriter writer, uint sprite, float x, float y, float size, Rgba color)
    {
        float alpha = color.AlphaFraction;
        this.ProjectFaded(ref x, ref y, ref alpha);
        color = new Rgba(color.RedFraction, color.GreenFraction, color.BlueFraction, alpha);
        writer.WriteDot(sprite, x, y, size, color);
    }
    /// <summary>
    /// Outlines an axis-aligned rectangle as four separate lines, each projected on its own through
    /// DrawSprite.
    /// </summary>
    public void DrawSpriteAlpha(IMeshWriter writer, uint sprite, float x, float y, float width, float height, float lineWidth, Rgba color)
    {
        this.DrawSprite(writer, sprite, x, y, x + width, y, lineWidth, color);
        this.DrawSprite(writer, sprite, x, y + height, x + width, y + height, lineWidth, color);
        this.DrawSprite(writer, sprite, x, y, x, y + height, lineWidth, color);
        this.DrawSprite(writer, sprite, x + width, y, x + width, y + height, lineWidth, color);
    }
    /// <summary>
    /// Outlines a rectangle at a depth. It expects x1 &lt;= x2 and y1 &lt;= y2, since the
    /// unprojected corners serve as min and max bounds.
    /// </summary>
    public void DrawRect(IMeshWriter writer, float x1, float y1, float x2, float y2, float depth, float alpha)
    {
        float minX = x1;
        float minY = y1;
        float maxX = x2;
        float maxY = y2;
        // With positive depth, the rectangle's depth-0 projection acts as a clip frame for its
        // deeper copy. With zero or negative depth there is no clamp, and corner dots plus all
        // four edges are drawn.
        bool clip = depth > 0f;
        if (clip)
        {
            this.Project(0f, ref minX, ref minY);
            this.Project(0f, ref maxX, ref maxY);
        }
        this.ProjectFaded(depth, ref x1, ref y1, ref alpha);
        this.Project(depth, ref x2, ref y2);
        // Clamps every projected coordinate into the depth-0 frame. Example: tilt 0, depth 100
        // halves coordinates, so (10,10)-(20,20) becomes (5,5)-(10,10); x1 and y1 clamp to 10.
        if (clip)
        {
            if (x1 < minX)
            {
                x1 = minX;
            }
            if (x1 > maxX)
            {
                x1 = maxX;
            }
            if (x2 < minX)
            {
                x2 = minX;
            }
            if (x2 > maxX)
            {
                x2 = maxX;
            }
            if (y1 < minY)
            {
                y1 = minY;
            }
            if (y1 > maxY)
            {
                y1 = maxY;
            }
            if (y2 < minY)
            {
                y2 = minY;
            }
            if (y2 > maxY)
            {
                y2 = maxY;
            }
        }
        else
        {
            writer.WriteDot(10u, x1, y1, FixedValues.Setting28, new Rgba(alpha));
            writer.WriteDot(10u, x2, y1, FixedValues.Setting28, new Rgba(alpha));
            writer.WriteDot(10u, x1, y2, FixedValues.Setting28, new Rgba(alpha));
            writer.WriteDot(10u, x2, y2, FixedValues.Setting28, new Rgba(alpha));
        }
        // Under clipping, an edge is drawn only if it lies strictly inside the frame. In the
        // example above, the clamped left and top edges sit on the frame and are skipped.
        if (y1 > minY || !clip)
        {
            writer.WriteLine(11u, x1, y1, x2, y1, FixedValues.Setting27, new Rgba(alpha));
        }
        if (y2 < maxY || !clip)
        {
            writer.WriteLine(11u, x1, y2, x2, y2, FixedValues.Setting27, new Rgba(alpha));
        }
        if (x1 > minX || !clip)
        {
            writer.WriteLine(11u, x1, y1, x1, y2, FixedValues.Setting27, new Rgba(alpha));
        }
        if (x2 < maxX || !clip)
        {
            writer.WriteLine(11u, x2, y1, x2, y2, FixedValues.Setting27, new Rgba(alpha));
        }
    }
    /// <summary>
    /// Places the medal mesh centred on the box, rotated, and scaled to width by height. When
    /// projected, it uses the same origin and tilt offsets as Project, with z = depth +
    /// ViewDistance - Tilt.
    /// </summary>
    public void DrawMedal(IMeshWriter writer, float x, float y, float width, float height, float depth, float rotation, float alpha, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal medal, bool projected)
    {
        x = x + (width * 0.5f);
        y = y + (height * 0.5f);
        Pose pose = new Pose();
        pose.SetIdentity();
        pose.Rotate(rotation);
        pose.Scale(width, height, 1f);
        if (projected)
        {
            pose.Translate((x - this.OriginX), (y - this.OriginY), (depth + this.ViewDistance - this.Tilt));
        }
        else
        {
            pose.Translate(x, y, 0f);
        }
        // Starts with the None mesh so that a failed lookup below still leaves a mesh to draw.
        Mesh medalMesh = medalMeshes[RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None];
        try
        {
            medalMesh = medalMeshes[medal];
        }
        catch (System.Exception)
        {
        }
        // Each Medal value shares one mesh, so the transform is overwritten here on every call.
        // The mesh is then refreshed through Project when projected, or Update when not, before
        // drawing.
        medalMesh.Transform = pose;
        if (projected)
        {
            medalMesh.Project(this.ViewDistance, false);
            // Only the projected path fades alpha by tilt; the flat path draws at the alpha given.
            alpha = this.ScaleToPixels(alpha);
        }
        else
        {
            medalMesh.Update();
        }
        medalMesh.Draw(writer, alpha);
    }
    /// <summary>
    /// Draws a box outline at -depth and, if thickness is nonzero, a second outline at -(depth +
    /// thickness), then joins their corners with lines graded from front colour to back colour.
    /// Example: tilt 0 and depth 20 give a divisor of 80 (scale 1.25); thickness 10 gives 70 (about
    /// 1.43).
    /// </summary>
    public void DrawBanner(IMeshWriter writer, float x1, float y1, float x2, float y2, float depth, float thickness, Rgba frontColor, Rgba backColor)
    {
        float frontAlpha = frontColor.AlphaFraction;
        // The unprojected corners are copied here because the front projection below overwrites
        // x1..y2 in place.
        float backX1 = x1, backY1 = y1, backX2 = x2, backY2 = y2;
        this.ProjectFaded(-depth, ref x1, ref y1, ref frontAlpha);
        this.Project(-depth, ref x2, ref y2);
        frontColor.AlphaFraction = frontAlpha;
        writer.WriteLine(7u, x1, y1, x2, y1, FixedValues.Setting27, frontColor);
        writer.WriteLine(7u, x1, y2, x2, y2, FixedValues.Setting27, frontColor);
        writer.WriteLine(7u, x1, y1, x1, y2, FixedValues.Setting27, frontColor);
        writer.WriteLine(7u, x2, y1, x2, y2, FixedValues.Setting27, frontColor);
        if (thickness != 0f)
        {
            float backAlpha = backColor.AlphaFraction;
            this.ProjectFaded(-(depth + thickness), ref backX1, ref backY1, ref backAlpha);
            this.Project(-(depth + thickness), ref backX2, ref backY2);
            backColor.AlphaFraction = backAlpha;
            writer.WriteLine(7u, backX1, backY1, backX2, backY1, FixedValues.Setting27, backColor);
            writer.WriteLine(7u, backX1, backY2, backX2, backY2, FixedValues.Setting27, backColor);
            writer.WriteLine(7u, backX1, backY1, backX1, backY2, FixedValues.Setting27, backColor);
            writer.WriteLine(7u, backX2, backY1, backX2, backY2, FixedValues.Setting27, backColor);
            writer.WriteLine(7u, x1, y1, backX1, backY1, FixedValues.Setting27, frontColor, backColor);
            writer.WriteLine(7u, x2, y1, backX2, backY1, FixedValues.Setting27, frontColor, backColor);
            writer.WriteLine(7u, x1, y2, backX1, backY2, FixedValues.Setting27, frontColor, backColor);
            writer.WriteLine(7u, x2, y2, backX2, backY2, FixedValues.Setting27, frontColor, backColor);
        }
    }
    /// <summary>
    /// Rectangle outline with a ring dot on each corner. When not projected, coordinates and alpha
    /// are used as given, with no tilt fade.
    /// </summary>
    public void DrawCornerBox(IMeshWriter writer, float x1, float y1, float x2, float y2, float lineWidth, float ringSize, float alpha, Rgb color, bool projected)
    {
        if (projected)
        {
            this.ProjectFaded(ref x1, ref y1, ref alpha);
            this.Project(ref x2, ref y2);
        }
        Rgba lineColor = new Rgba(color, alpha);
        writer.WriteLine(7u, x1, y1, x2, y1, lineWidth, lineColor);
        writer.WriteLine(7u, x1, y2, x2, y2, lineWidth, lineColor);
        writer.WriteLine(7u, x1, y1, x1, y2, lineWidth, lineColor);
        writer.WriteLine(7u, x2, y1, x2, y2, lineWidth, lineColor);
        writer.WriteDot(6u, x1, y1, ringSize, lineColor);
        writer.WriteDot(6u, x2, y1, ringSize, lineColor);
        writer.WriteDot(6u, x1, y2, ringSize, lineColor);
        writer.WriteDot(6u, x2, y2, ringSize, lineColor);
    }
    /// <summary>
    /// Draws a diamond through the midpoints of the box's four edges, with ring dots at those
    /// points. The optional axis runs vertically through the centre at the fixed Setting27 width
    /// instead of lineWidth.
    /// </summary>
    public void DrawActorFlipped(IMeshWriter writer, float x1, float y1, float x2, float y2, float lineWidth, float ringSize, float alpha, Rgb color, bool showAxis, bool projected)
    {
        if (projected)
        {
            this.ProjectFaded(ref x1, ref y1, ref alpha);
            this.Project(ref x2, ref y2);
        }
        float centerX = x1 + ((x2 - x1) * 0.5f);
        float centerY = y1 + ((y2 - y1) * 0.5f);
        Rgba lineColor = new Rgba(color, alpha);
        writer.WriteLine(7u, centerX, y1, x2, centerY, lineWidth, lineColor);
        writer.WriteLine(7u, x2, centerY, centerX, y2, lineWidth, lineColor);
        writer.WriteLine(7u, centerX, y2, x1, centerY, lineWidth, lineColor);
        writer.WriteLine(7u, x1, centerY, centerX, y1, lineWidth, lineColor);
        if (showAxis)           // Draw axis
        {
            writer.WriteLine(7u, centerX, y1, centerX, y2, FixedValues.Setting27, lineColor);
        }
        writer.WriteDot(6u, centerX, y1, ringSize, lineColor);
        writer.WriteDot(6u, x2, centerY, ringSize, lineColor);
        writer.WriteDot(6u, centerX, y2, ringSize, lineColor);
        writer.WriteDot(6u, x1, centerY, ringSize, lineColor);
    }
    /// <summary>
    /// Traces hexagonCorners scaled by the half-width and half-height around the box centre, then
    /// adds a larger dot at half radius whose angle is -360 * turn degrees. For example, turn 0.25
    /// gives -90 degrees.
    /// </summary>
    public void DrawActorPair(IMeshWriter writer, float x1, float y1, float x2, float y2, float lineWidth, float ringSize, float alpha, Rgb color, Rgb dotColor, float turn, bool projected)
    {
        if (projected)
        {
            this.ProjectFaded(ref x1, ref y1, ref alpha);
            this.Project(ref x2, ref y2);
        }
        Rgba lineColor = new Rgba(color, alpha);
        Rgba pointColor = new Rgba(dotColor, alpha);
        float radiusX = (x2 - x1) * 0.5f;
        float radiusY = (y2 - y1) * 0.5f;
        float centerX = x1 + radiusX;
        float centerY = y1 + radiusY;
        // Starting from the last corner makes the first loop pass draw the closing edge from
        // corner 5 to corner 0, and puts a ring dot on each of the six corners once.
        Vector previous = this.hexagonCorners[this.hexagonCorners.Count - 1];
        foreach (Vector corner in this.hexagonCorners)
        {
            writer.WriteLine(7u, centerX + (previous.X * radiusX), centerY + (previous.Y * radiusY), centerX + (corner.X * radiusX), centerY + (corner.Y * radiusY), lineWidth, lineColor);
            writer.WriteDot(6u, centerX + (previous.X * radiusX), centerY + (previous.Y * radiusY), ringSize, lineColor);
            previous = corner;
        }
        Vector dot = new Vector();
        dot.SetPolar(-360f * turn, 1f);
        dot.X *= (radiusX * 0.5f);
        dot.Y *= (radiusY * 0.5f);
        writer.WriteDot(6u, centerX + dot.X, centerY + dot.Y, ringSize * 1.5f, pointColor);
    }
    /// <summary>
    /// Framed box split into barCount + 1 equal rows, with a bar on each inner boundary, counted up
    /// from the bottom. Example: y1 0, y2 40, barCount 3 gives rowHeight 10 and bars at y 30, 20
    /// and 10.
    /// </summary>
    public void DrawActorGrid(IMeshWriter writer, float x1, float y1, float x2, float y2, float lineWidth, float ringSize, float alpha, Rgb frameColor, Rgb barColor, int barCount, int filledCount, bool highlight, bool projected)
    {
        int rowCount = barCount + 1;
        if (projected)
        {
            this.ProjectFaded(ref x1, ref y1, ref alpha);
            this.Project(ref x2, ref y2);
        }
        float rowHeight = (y2 - y1) / rowCount;
        Rgba frame = new Rgba(frameColor, alpha);
        writer.WriteLine(7u, x1, y1, x2, y1, lineWidth, frame);    // Top line
        writer.WriteLine(7u, x1, y2, x2, y2, lineWidth, frame);    // Bottom line
        writer.WriteLine(7u, x1, y1, x1, y2, lineWidth, frame);    // Left line
        writer.WriteLine(7u, x2, y1, x2, y2, lineWidth, frame);    // Right line
        writer.WriteDot(6u, x1, y1, ringSize, frame);
        writer.WriteDot(6u, x2, y1, ringSize, frame);
        writer.WriteDot(6u, x1, y2, ringSize, frame);
        writer.WriteDot(6u, x2, y2, ringSize, frame);
        Rgba emptyBar = new Rgba(barColor, alpha * 0.65f);
        Rgba highlightBar = new Rgba(barColor, alpha);
        for (int bar = 0; bar < barCount; ++bar)
        {
            // The 1.25 inset is applied after projection, so it stays fixed on screen at any tilt.
            float left = x1 + 1.25f;
            float right = x2 - 1.25f;
            float barY = y2 - (bar + 1) * rowHeight;
            // Bars below filledCount use the full frame colour. The rest use the bar colour at 65%
            // alpha, and only filled bars get the thicker highlight overlay.
            Rgba barLine = (filledCount > bar) ? frame : emptyBar;
            writer.WriteLine(7u, left, barY, right, barY, lineWidth, barLine);
            writer.WriteDot(6u, left, barY, ringSize, barLine);
            writer.WriteDot(6u, right, barY, ringSize, barLine);
            if ((filledCount > bar) && highlight)
            {
                writer.WriteLine(8u, left, barY, right, barY, lineWidth * 2f, highlightBar);
                writer.WriteDot(6u, left, barY, ringSize * 1.5f, highlightBar);
                writer.WriteDot(6u, right, barY, ringSize * 1.5f, highlightBar);
            }
        }
    }
    /// <summary>
    /// The glow shows when the point is inside FadeStartDistance, or when visibility is above 0.5
    /// and SkipPrimary is clear. The head and two arms appear only at or beyond FadeStartDistance.
    /// </summary>
    public void DrawPointer(IMeshWriter writer, float x, float y, float visibility, DisplayFlags flags, bool enabled)
    {
        float distance = Geometry.Distance(x, y);
        if ((distance < this.FadeStartDistance) || ((visibility > 0.5f) && ((flags & DisplayFlags.SkipPrimary) != DisplayFlags.SkipPrimary)))
        {
            GameSession.Instance.Rat.DrawGlow(writer);
        }
        if (distance >= this.FadeStartDistance)
        {
            bool pressed = GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Primary);
            float angle = Geometry.Angle(x, y);
            this.DrawPointerHead(writer, x, y, enabled, pressed);
            // Arm length grows from 2 to 6 with the fade factor. Example: without touch controls,
            // distance 23 gives (23 - 16) / 14 = 0.5, so the length is 4.
            float length = 2f + (4f * this.GetFadeFactor(distance));
            this.DrawPointerArm(writer, x, y, x + Geometry.PolarX(angle - PointerAngle, length), y + Geometry.PolarY(angle - PointerAngle, length), enabled, pressed);
            this.DrawPointerArm(writer, x, y, x + Geometry.PolarX(angle + PointerAngle, length), y + Geometry.PolarY(angle + PointerAngle, length), enabled, pressed);
        }
    }
    /// <summary>
    /// Draws up to four text labels on gradient panels; touch controls switch all four label ids.
    /// Text is measured at baseSize but drawn at up to 20% smaller as fade rises, so the panels
    /// keep their size. For example, fade 1 draws text at 8.
    /// </summary>
    public void DrawMarker(ISpriteBatch batch, float fade, DisplayFlags flags)
    {
        uint firstLabel = 200u;
        uint secondLabel = 199u;
        uint thirdLabel = 195u;
        uint fourthLabel = 196u;
        if (GameEngine.Instance.Settings.TouchControls)
        {
            firstLabel = 198u; secondLabel = 197u; thirdLabel = 193u; fourthLabel = 194u;
        }
        Rgba topLeft = new Rgba((byte)2, (byte)8, (byte)8, (byte)192).ScaleAlpha(fade);
        Rgba topRight = new Rgba((byte)2, (byte)6, (byte)6, (byte)160).ScaleAlpha(fade);
        Rgba bottomLeft = new Rgba((byte)1, (byte)2, (byte)2, (byte)128).ScaleAlpha(fade);
        Rgba bottomRight = new Rgba((byte)1, (byte)4, (byte)4, (byte)96).ScaleAlpha(fade);
        float padding = 1.5f;
        uint font = 3u;
        float baseSize = 10f;
        float textSize = baseSize * (1f - (fade * 0.2f));
        if ((flags & DisplayFlags.SkipPrimary) != DisplayFlags.SkipPrimary)
        {
            Vector position;
            position = new Vector();
            // The first two labels circle at radii 45 and 75, using CurrentLevelTime as the angle
            // in degrees, the first half a turn behind. Y is squashed to 75% to make an ellipse.
            position.SetPolar(GameSession.Instance.CurrentLevelTime - 180f, 45f);
            position.Y = position.Y * 0.75f;
            uint text = firstLabel;
            float width = batch.MeasureText(font, baseSize, text, null);
            float height = batch.MeasureWidth(font, baseSize, text);
            float left = position.X - (width * 0.5f);
            float top = position.Y - (height * 0.5f);
            batch.DrawGrid(left - padding, top, width + (padding * 2f), height, Alignment.TopLeft, topLeft, topRight, bottomLeft, bottomRight);
            batch.DrawWrapped(font, textSize, left, top, width, height, text, SpriteFlags.Outlined, Alignment.Center, new Rgba((byte)224, (byte)255, (byte)255, (byte)192).ScaleAlpha(fade), null);
        }
        if ((flags & DisplayFlags.SkipPrimary) != DisplayFlags.SkipPrimary)
        {
            Vector position;
            position = new Vector();
            position.SetPolar(GameSession.Instance.CurrentLevelTime, 75f);
            position.Y = position.Y * 0.75f;
            uint text = secondLabel;
            float width = batch.MeasureText(font, baseSize, text, null);
            float height = batch.MeasureWidth(font, baseSize, text);
            float left = position.X - (width * 0.5f);
            float top = position.Y - (height * 0.5f);
            batch.DrawGrid(left - padding, top, width + (padding * 2f), height, Alignment.TopLeft, topLeft, topRight, bottomLeft, bottomRight);
            batch.DrawWrapped(font, textSize, left, top, width, height, text, SpriteFlags.Outlined, Alignment.Center, new Rgba((byte)224, (byte)255, (byte)255, (byte)192).ScaleAlpha(fade), null);
        }
        // Only this third label, pinned near the top-left, is controlled by SkipSecondary. The
        // other three are controlled by SkipPrimary.
        if ((flags & DisplayFlags.SkipSecondary) != DisplayFlags.SkipSecondary)
        {
            uint text = thirdLabel;
            float width = batch.MeasureText(font, baseSize, text, null);
            float height = batch.MeasureWidth(font, baseSize, text);
            float left = batch.Bounds.Left + (PanelLayout.WideSize * 1.1f);
            float top = batch.Bounds.Top + (PanelLayout.WideSize * 0.25f);
            batch.DrawGrid(left - padding, top, width + (padding * 2f), height, Alignment.TopLeft, topLeft, topRight, bottomLeft, bottomRight);
            batch.DrawWrapped(font, textSize, left, top, width, height, text, SpriteFlags.Outlined, Alignment.Center, new Rgba((byte)255, (byte)64, (byte)48, (byte)224).ScaleAlpha(fade), null);
        }
        if ((flags & DisplayFlags.SkipPrimary) != DisplayFlags.SkipPrimary)
        {
            uint text = fourthLabel;
            float width = batch.MeasureText(font, baseSize, text, null);
            float height = batch.MeasureWidth(font, baseSize, text);
            // Right-aligned mirror of the third label: its right edge sits PanelLayout.WideSize *
            // 1.1 in from the right bound.
            float left = (batch.Bounds.Right - (PanelLayout.WideSize * 1.1f)) - width;
            float top = batch.Bounds.Top + (PanelLayout.WideSize * 0.25f);
            batch.DrawGrid(left - padding, top, width + (padding * 2f), height, Alignment.TopLeft, topLeft, topRight, bottomLeft, bottomRight);
            batch.DrawWrapped(font, textSize, left, top, width, height, text, SpriteFlags.Outlined, Alignment.Center, new Rgba((byte)255, (byte)255, (byte)255, (byte)192).ScaleAlpha(fade), null);
        }
    }
    /// <summary>
    /// Title band across the full width at the top, 1.5 times the 30-unit text height, with the top
    /// colour fading to a near-clear bottom. Text is centred: a width of 400 with text 100 wide
    /// starts 150 in.
    /// </summary>
    public void DrawTitle(ISpriteBatch batch, System.Text.StringBuilder text, float fade)
    {
        uint font = 3u;
        float baseSize = 18f;
        float textSize = baseSize * (1f - (fade * 0.2f));
        float spacing = 2f;
        float width = batch.MeasureWrapped(font, baseSize, text, spacing);   // Text string width
        float height = 30f;
        float left = batch.Bounds.Left + ((batch.Bounds.Width - width) / 2f);
        float top = batch.Bounds.Top;
        Rgba barColor = new Rgba((byte)0, (byte)4, (byte)4, (byte)255).ScaleAlpha(fade);
        Rgba clearColor = new Rgba((byte)0, (byte)0, (byte)0, (byte)16).ScaleAlpha(fade);
        batch.DrawGrid(batch.Bounds.Left, top, batch.Bounds.Width, height * 1.5f, Alignment.TopLeft, barColor, barColor, clearColor, clearColor);
        batch.DrawWrappedText(font, textSize, left, top, width, height, text, SpriteFlags.Outlined | SpriteFlags.Shadowed, Alignment.Center, new Rgba((byte)160, (byte)255, (byte)255, (byte)224).ScaleAlpha(fade), false, spacing);
    }
    /// <summary>
    /// Four graded lines along the axes, leaving a gap of 30 either side of the centre. Each is
    /// brightest (alpha 1) at its outer end and 0.1 at its inner end.
    /// </summary>
    public void DrawFrameBorders(ISpriteBatch batch, IMeshWriter writer)
    {
        this.DrawEdge(writer, batch.Bounds.Left, 0f, -30f, 0f, 1f, 0.1f);
        this.DrawEdge(writer, 30f, 0f, batch.Bounds.Right, 0f, 0.1f, 1f);
        this.DrawEdge(writer, 0f, -100f, 0f, -30f, 1f, 0.1f);
        this.DrawEdge(writer, 0f, 30f, 0f, 100f, 0.1f, 1f);
    }
    public void DrawSegment(IMeshWriter writer, float x1, float y1, float x2, float y2, float alpha)
    {
        writer.WriteLine(3u, x1, y1, x2, y2, FixedValues.Setting29, new Rgba(alpha));
    }
    public void DrawDot(IMeshWriter writer, float x, float y, float alpha)
    {
        writer.WriteDot(2u, x, y, FixedValues.Setting30, new Rgba(alpha));
    }
    /// <summary>
    /// Same as DrawSegment but graded from startAlpha to endAlpha. Like DrawSegment and DrawDot, it
    /// does no projection.
    /// </summary>
    public void DrawEdge(IMeshWriter writer, float x1, float y1, float x2, float y2, float startAlpha, float endAlpha)
    {
        writer.WriteLine(3u, x1, y1, x2, y2, FixedValues.Setting29, new Rgba(startAlpha), new Rgba(endAlpha));
    }
    /// <summary>
    /// The fade fills put the bright colour in one of WriteRect's four colour slots: the first
    /// here, the second in the highlighted variant. The dim colour is 15% of alpha, so alpha 0.5
    /// gives 0.075.
    /// </summary>
    public void DrawFade(IMeshWriter writer, float x1, float y1, float x2, float y2, float alpha = 0.5f)
    {
        Rgba bright = FadeBright(alpha);
        Rgba dim = FadeDim(alpha);
        writer.WriteRect(7u, x1, y1, x2, y2, bright, dim, dim, dim);
    }
    public void DrawFadeHighlighted(IMeshWriter writer, float x1, float y1, float x2, float y2, float alpha = 0.5f)
    {
        Rgba bright = FadeBright(alpha);
        Rgba dim = FadeDim(alpha);
        writer.WriteRect(7u, x1, y1, x2, y2, dim, bright, dim, dim);
    }
    /// <summary>
    /// The frame fills alternate bright and dim (80% alpha) across the four slots. The highlighted
    /// variant swaps which slots are bright.
    /// </summary>
    public void DrawFrame(IMeshWriter writer, float x1, float y1, float x2, float y2, float alpha = 0.5f)
    {
        Rgba bright = CheckerBright(alpha);
        Rgba dim = CheckerDim(alpha);
        writer.WriteRect(7u, x1, y1, x2, y2, bright, dim, bright, dim);
    }
    public void DrawFrameHighlighted(IMeshWriter writer, float x1, float y1, float x2, float y2, float alpha = 0.5f)
    {
        Rgba bright = CheckerBright(alpha);
        Rgba dim = CheckerDim(alpha);
        writer.WriteRect(7u, x1, y1, x2, y2, dim, bright, dim, bright);
    }
    /// <summary>
    /// Bright only in the first slot, like DrawFade, but using the checker colours.
    /// </summary>
    public void DrawStatusBar(IMeshWriter writer, float x1, float y1, float x2, float y2, float alpha = 0.5f)
    {
        Rgba bright = CheckerBright(alpha);
        Rgba dim = CheckerDim(alpha);
        writer.WriteRect(7u, x1, y1, x2, y2, bright, dim, dim, dim);
    }
    /// <summary>
    /// Convenience overload: line width 1, white at 0.8 alpha.
    /// </summary>
    public void DrawBox(ISpriteBatch batch, float x1, float y1, float x2, float y2, bool projected)
    {
        this.DrawBox(batch, x1, y1, x2, y2, projected, 1f, new Rgba(1f, 1f, 1f, 0.8f));
    }
    /// <summary>
    /// Projects without fading alpha, then adds the anchor offset after projection, so the offset
    /// is in screen units and is not scaled by perspective.
    /// </summary>
    public void DrawBox(ISpriteBatch batch, float x1, float y1, float x2, float y2, bool projected, float width, Rgba color)
    {
        if (this.anchorSegment.Length != 0f)
        {
            color = new Rgba(color.RedFraction, color.GreenFraction, color.BlueFraction, color.AlphaFraction * 2f);
            width = width * 0.5f;
        }
        if (projected)
        {
            this.Project(ref x1, ref y1);
            this.Project(ref x2, ref y2);
        }
        x1 = x1 + this.anchorSegment.X;
        y1 = y1 + this.anchorSegment.Y;
        x2 = x2 + this.anchorSegment.X;
        y2 = y2 + this.anchorSegment.Y;
        batch.DrawAligned(7u, 5u, x1, y1, x2, y2, FixedValues.Setting31 * width, Alignment.Center, color);
    }
    /// <summary>
    /// Draws the four edges of an axis-aligned box through DrawBox, each projected and offset
    /// separately.
    /// </summary>
    public void DrawBoxOutline(ISpriteBatch batch, float x, float y, float width, float height, bool projected, float lineWidth, Rgba color)
    {
        this.DrawBox(batch, x, y, x + width, y, projected, lineWidth, color);
        this.DrawBox(batch, x, y + height, x + width, y + height, projected, lineWidth, color);
        this.DrawBox(batch, x, y, x, y + height, projected, lineWidth, color);
        this.DrawBox(batch, x + width, y, x + width, y + height, projected, lineWidth, color);
    }
    /// <summary>
    /// Same anchor rule as DrawBox, but projection here also fades alpha by tilt before the sprite
    /// is drawn at Setting32 times the scale.
    /// </summary>
    public void DrawLabel(ISpriteBatch batch, float x, float y, bool projected, float scale, Rgba color)
    {
        float alpha = color.AlphaFraction;
        if (this.anchorSegment.Length != 0f)
        {
            alpha = alpha * 2f;
            scale = scale * 0.5f;
        }
        if (projected)
        {
            this.ProjectFaded(ref x, ref y, ref alpha);
        }
        x = x + this.anchorSegment.X;
        y = y + this.anchorSegment.Y;
        color = new Rgba(color.RedFraction, color.GreenFraction, color.BlueFraction, alpha);
        batch.DrawSprite(7u, 4u, x, y, FixedValues.Setting32 * scale, Alignment.Center, color);
    }
    /// <summary>
    /// Faint lines every GridSpacing, anchored at minus the origin and stepping outward both ways
    /// to the game bounds. Example: originY 12 gives lines at -12, -17, ... upward, and -7, -2, 3,
    /// ... downward.
    /// </summary>
    public void DrawGrid(IMeshWriter writer)
    {
        IEntityPool game = GameEngine.Instance.Game;
        float alpha = 0.1f;
        float lineY = -this.originY;
        for (; lineY > game.Bounds.Top; lineY -= GridSpacing)
        {
            this.DrawSegment(writer, game.Bounds.Left, lineY, game.Bounds.Right, lineY, alpha);
        }
        // The second sweep starts one step past the anchor, so the anchor line is not drawn twice.
        lineY = -this.originY + GridSpacing;
        for (; lineY < game.Bounds.Bottom; lineY += GridSpacing)
        {
            this.DrawSegment(writer, game.Bounds.Left, lineY, game.Bounds.Right, lineY, alpha);
        }
        float lineX = -this.originX;
        for (; lineX > game.Bounds.Left; lineX -= GridSpacing)
        {
            this.DrawSegment(writer, lineX, game.Bounds.Top, lineX, game.Bounds.Bottom, alpha);
        }
        lineX = -this.originX + GridSpacing;
        for (; lineX < game.Bounds.Right; lineX += GridSpacing)
        {
            this.DrawSegment(writer, lineX, game.Bounds.Top, lineX, game.Bounds.Bottom, alpha);
        }
    }
    /// <summary>
    /// Math.Round rounds halves to even: 7.4 gives 5, 8 gives 10, and 12.5 gives round(2.5) = 2, so
    /// 10.
    /// </summary>
    private float SnapToGrid(float value)
    {
        return ((float)System.Math.Round(value / GridSpacing)) * GridSpacing;
    }
    private static Rgba FadeBright(float alpha)
    {
        return new Rgba(0f, 0.5f, 0.5f, alpha);
    }
    private static Rgba FadeDim(float alpha)
    {
        alpha = alpha * 0.15f;
        return new Rgba(0f, 0.25f, 0.25f, alpha);
    }
    private static Rgba CheckerBright(float alpha)
    {
        return new Rgba(0f, 0.2f, 0.2f, alpha);
    }
    private static Rgba CheckerDim(float alpha)
    {
        alpha = alpha * 0.8f;
        return new Rgba(0f, 0.025f, 0.025f, alpha);
    }
    /// <summary>
    /// Linear ramp from 0 at FadeStartDistance to 1 at FullFadeDistance (30), clamped above.
    /// Example with touch controls: distance 19 gives (19 - 8) / 22 = 0.5.
    /// </summary>
    public float GetFadeFactor(float distance)
    {
        if (distance < this.FadeStartDistance)
        {
            return 0f;
        }
        float factor = (distance - this.FadeStartDistance) / (FullFadeDistance - this.FadeStartDistance);
        if (factor > 1f)
        {
            factor = 1f;
        }
        return factor;
    }
    private void DrawPointerArm(IMeshWriter writer, float x1, float y1, float x2, float y2, bool enabled, bool pressed)
    {
        writer.WriteLine(1u, x1, y1, x2, y2, this.GetArmWidth(enabled, pressed), this.GetPointerColor(enabled, pressed));
    }
    private void DrawPointerHead(IMeshWriter writer, float x, float y, bool enabled, bool pressed)
    {
        writer.WriteDot(0u, x, y, this.GetHeadSize(enabled, pressed), this.GetPointerColor(enabled, pressed));
    }
    /// <summary>
    /// Head size and arm width switch to their alternate settings only when the pointer is both
    /// enabled and pressed.
    /// </summary>
    private float GetHeadSize(bool enabled, bool pressed)
    {
        if (enabled && pressed)
        {
            return FixedValues.Setting36;
        }
        return FixedValues.Setting34;
    }
    private float GetArmWidth(bool enabled, bool pressed)
    {
        if (enabled && pressed)
        {
            return FixedValues.Setting35;
        }
        return FixedValues.Setting33;
    }
    /// <summary>
    /// Grey levels: 0.95 when pressed, 0.85 when enabled, and 0.45 when disabled, whatever the
    /// pressed state.
    /// </summary>
    private Rgba GetPointerColor(bool enabled, bool pressed)
    {
        if (enabled)
        {
            if (pressed)
            {
                return new Rgba(0.95f);
            }
            return new Rgba(0.85f);
        }
        return new Rgba(0.45f);
    }
    /// <summary>
    /// Bit flags that can be combined. SkipPrimary hides the first, second and fourth markers and
    /// removes the visibility route to the pointer glow; SkipSecondary hides only the third marker.
    /// </summary>
    [System.FlagsAttribute]
    public enum DisplayFlags
    {
        SkipPrimary = 1,
        SkipSecondary = 2,
    }
}
