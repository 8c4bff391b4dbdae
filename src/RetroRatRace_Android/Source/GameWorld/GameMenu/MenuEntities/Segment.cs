/*
 * A straight line between Start and End that the rat bounces off, with a glow that flashes on
 * contact and fades on each tick. It is built from coordinates or read from the x1, y1, x2 and y2
 * settings keys, and any construction or span edit that would make both ends equal throws
 * EntityDefinitionException. Span edits snapshot the old state and report it to the level, and the
 * hit tests for selection, culling and collision all use the same two endpoints. Subclasses
 * override drawing and the solid and particle flags.
 */
using System;

class Segment : GameEntity
{
    public Vector Start;
    public Vector End;

    public const string X1Key = "x1";
    public const string Y1Key = "y1";
    public const string X2Key = "x2";
    public const string Y2Key = "y2";

    /// <summary>
    /// Glow level; Render draws the glow layer only while it is nonzero.
    /// </summary>
    protected BonusMeter glow = new BonusMeter(0f);

    #region Ctors

    public Segment(Level pWorld, float pX1, float pY1, float pX2, float pY2) : base(pWorld)
    {
        Start = new Vector(pX1, pY1);
        End = new Vector(pX2, pY2);
        CheckValues();
    }

    public Segment(Level pWorld, ISettingsReader pReader) : base(pWorld)
    {
        // Missing keys default to 0, so a record with none of them gives a zero-length line and
        // the constructor throws.
        Start = new Vector(pReader.ReadFloat(X1Key, 0f), pReader.ReadFloat(Y1Key, 0f));
        End = new Vector(pReader.ReadFloat(X2Key, 0f), pReader.ReadFloat(Y2Key, 0f));
        CheckValues();
    }

    #endregion

    public override void Update(float pScale)
    {
        Start.Scale(pScale);
        End.Scale(pScale);
    }

    /// <summary>
    /// Private, so a subclass method of the same name does not replace it; the base constructor and
    /// span setters always run this one.
    /// </summary>
    private void CheckValues()
    {
        if (Start.X == End.X && Start.Y == End.Y) { throw new EntityDefinitionException(StringTable.Get(12191)); }
    }

    public override GameEntity CopyAt(Vector pOffset)
    {
        // Built through the coordinate constructor, so the zero-length check runs again; selection
        // and glow are not carried over.
        return new Segment(World, Start.X + pOffset.X, Start.Y + pOffset.Y, End.X + pOffset.X, End.Y + pOffset.Y);
    }

    public override string Description
    {
        get { return StringTable.Get(11494); }
    }

    #region Write

    public override void SaveState(ISettingsWriter pWriter)
    {
        base.SaveState(pWriter);
        pWriter.WriteFloat(X1Key, Start.X);
        pWriter.WriteFloat(Y1Key, Start.Y);
        pWriter.WriteFloat(X2Key, End.X);
        pWriter.WriteFloat(Y2Key, End.Y);
    }

    #endregion

    #region Properties

    public virtual uint Category
    {
        get { return 0u; }
    }

    public virtual float Width
    {
        get { return FixedValues.Setting18; }
    }

    /// <summary>
    /// The span is relative to Start while End is stored absolute. With Start (10,5) and End
    /// (30,5), setting SpanX to 0 gives End.X 10, which with equal Y values throws before anything
    /// changes.
    /// </summary>
    [Editor(163u)]
    public float SpanX
    {
        get { return End.X - Start.X; }
        set
        {
            value += Start.X;
            if (value == Start.X && End.Y == Start.Y) { throw new EntityDefinitionException(StringTable.Get(12191)); }
            if (End.X != value)
            {
                // Taken before the edit so the level receives the prior state alongside the
                // changed entity.
                Segment lCurrent = (Segment)Snapshot();
                End.X = value;
                CheckValues();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    [Editor(164u)]
    public float SpanY
    {
        get { return End.Y - Start.Y; }
        set
        {
            value += Start.Y;
            if (End.X == Start.X && value == Start.Y) { throw new EntityDefinitionException(StringTable.Get(12191)); }
            if (End.Y != value)
            {
                Segment lCurrent = (Segment)Snapshot();
                End.Y = value;
                CheckValues();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    #endregion

    /// <summary>
    /// Fades the glow by 0.025 on every tick.
    /// </summary>
    public override void Simulate(float pElapsed)
    {
        glow.Value -= 0.025f;
    }

    public override bool IntersectsRect(IBounds pBounds, float pOffsetX, float pOffsetY)
    {
        return pBounds.Intersects(Start.X - pOffsetX, Start.Y - pOffsetY, End.X - pOffsetX, End.Y - pOffsetY, FixedValues.ViewMargin);
    }

    public override void Render(IRenderContext pContext, IMeshWriter pWriter, bool pSelected)
    {
        // The base line is always drawn; the glow adds a tinted line and an icon at each end,
        // sized by lerping between two fixed settings by the glow value and using that value as
        // alpha.
        pContext.DrawSprite(pWriter, 1u, Start.X, Start.Y, End.X, End.Y, FixedValues.Setting17);
        if (glow.Value != 0f)
        {
            Rgba lTint = new Rgba(0.75f, 1f, 0.75f, glow.Value);
            pContext.DrawSprite(pWriter, 8u, Start.X, Start.Y, End.X, End.Y, glow.Lerp(FixedValues.Setting17, FixedValues.Setting19), lTint);
            pContext.DrawIcon(pWriter, 6u, Start.X, Start.Y, glow.Lerp(FixedValues.Setting18, FixedValues.Setting20), lTint);
            pContext.DrawIcon(pWriter, 6u, End.X, End.Y, glow.Lerp(FixedValues.Setting18, FixedValues.Setting20), lTint);
        }
    }

    public override bool IsSolid
    {
        get { return true; }
    }

    public override bool IsInteractive
    {
        get { return true; }
    }

    public virtual bool BlocksParticles
    {
        get { return true; }
    }

    public virtual bool IsHazard
    {
        get { return false; }
    }

    public override void HandleEvent(RatController pRat, IMotionTracker pTracker)
    {
        // Seeded with the rat's position, then overwritten by the contact point the hit test
        // writes out.
        Vector lContact = new Vector(pRat.Position);
        // The rat is a circle of radius ImpulseStrength; on a hit the glow goes to full and the
        // rat collides at the contact point.
        if (HitTestEndpoint(pRat.Position, RatController.ImpulseStrength, out lContact))
        {
            glow.Value = 1f;
            pRat.Collide(lContact, pTracker, false, 0.65f);
        }
    }

    /// <summary>
    /// Inclusive: a distance exactly equal to the tolerance counts as close.
    /// </summary>
    public static bool AreEndpointsClose(Vector pFirst, Vector pSecond, float pTolerance)
    {
        return pFirst.Subtract(pSecond).Length <= pTolerance;
    }

    public virtual void OnHit(bool pHard)
    {
        glow.Value += 0.045f;
    }

    public override bool IntersectsCircle(Vector pCentre, float pRadius)
    {
        Vector lContact;
        return Collision.CircleSegment(pCentre, pRadius, Start, End, out lContact);
    }

    /// <summary>
    /// Same test as IntersectsCircle, but also gives the contact point to the caller.
    /// </summary>
    public bool HitTestEndpoint(Vector pCentre, float pRadius, out Vector pContact)
    {
        return Collision.CircleSegment(pCentre, pRadius, Start, End, out pContact);
    }

    public override void DrawOutline(IRenderContext pContext, ISpriteBatch pBatch)
    {
        if (!Selected)
        {
            return;
        }
        pContext.DrawBox(pBatch, Start.X, Start.Y, End.X, End.Y, true);
    }

    public override bool IntersectsSegment(Vector pFrom, Vector pTo)
    {
        return Collision.SegmentsIntersect(Start, End, pFrom, pTo);
    }
}
