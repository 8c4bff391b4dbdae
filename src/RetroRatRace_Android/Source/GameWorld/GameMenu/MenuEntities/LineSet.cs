/*
 * Keeps a level's segments, refusing a new one that repeats an existing segment's endpoints in
 * either direction, and flags the level modified on each change. As an IGameSession it attaches
 * triggerable segments as children of a sized entity or segment whose geometry meets their start
 * point.
 */
using System;
using System.Linq;

class LineSet : EntityCollection<Segment>, IGameSession
{
    public LineSet(Level pWorld) : base(pWorld)
    {

    }

    public override void Add(string pKey, Segment pItem)
    {
        foreach (Segment lItem in Items.Values)
        {
            // && binds tighter than ||, so this matches the same two endpoints in the same or
            // reversed order.
            if (lItem.Start == pItem.Start && lItem.End == pItem.End || lItem.End == pItem.Start && lItem.Start == pItem.End)
            { throw new EntityDefinitionException("The new line has the same start and end points as another."); }
        }
        Items.Add(pKey, pItem);
        World.IsModified = true;
    }

    public override void Remove(string pKey)
    {
        if (Items.Keys.Contains(pKey))
        {
            Items.Remove(pKey);
            World.IsModified = true;
        }
    }

    /// <summary>
    /// Only resettable segments are reported, through the session's Link(Segment) overload.
    /// </summary>
    public void ReportSensors(IGameSession pSession)
    {
        foreach (Segment lSegment in Items.Values)
        {
            if (lSegment.IsResettable)
            {
                pSession.Link(lSegment);
            }
        }
    }

    public void Link(GameEntity pEntity)
    {
        SizedEntity lSized = pEntity as SizedEntity;
        if (lSized != null)
        {
            foreach (Segment lSegment in Items.Values)
            {
                // A triggerable segment whose start lies inside the entity, within 0.5, becomes
                // its child.
                if (lSegment.IsTriggerable && lSegment != pEntity && lSized.ContainsPoint(lSegment.Start, 0.5f))
                {
                    pEntity.AddChild(lSegment);
                }
            }
        }
    }

    public void Link(Segment pSegment)
    {
        foreach (Segment lOther in Items.Values)
        {
            if (lOther.IsTriggerable && lOther != pSegment)
            {
                // A segment starting within 0.5 of this one's end becomes its child; failing that,
                // unless this segment is a Lamp, one starting within 0.5 of this one's start does
                // too.
                if (Segment.AreEndpointsClose(lOther.Start, pSegment.End, 0.5f))
                {
                    pSegment.AddChild(lOther);
                }
                else if (!(pSegment is Lamp) && Segment.AreEndpointsClose(lOther.Start, pSegment.Start, 0.5f))
                {
                    pSegment.AddChild(lOther);
                }
            }
        }
    }
}
