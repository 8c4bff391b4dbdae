/*
 * Keeps a level's non-line entities, refusing a new one that sits exactly where an existing one
 * is, and flags the level modified on each change. As an IGameSession it makes its sized,
 * triggerable entities children of a segment whose end lies inside them, and ReportAll passes its
 * own entities to another session. It can also retarget level nodes to a renamed map and reset
 * every entity.
 */
using System;
using System.Linq;

class EntityGroup : EntityCollection<GameEntity>, IGameSession
{
    public EntityGroup(Level pWorld) : base(pWorld)
    {

    }

    public override void Add(string pKey, GameEntity pItem)
    {
        // Runs before insertion, so a rejected entity leaves the collection and the modified flag
        // unchanged.
        CheckDuplicate(pItem);
        Items.Add(pKey, pItem);
        World.IsModified = true;
    }

    public override void Remove(string pKey)
    {
        // Removing an unknown key does nothing and leaves the level unmodified.
        if (Items.Keys.Contains(pKey))
        {
            Items.Remove(pKey);
            World.IsModified = true;
        }
    }

    public void RetargetLevelNodes(string pOldName, string pNewName, string pUnlockedBy)
    {
        foreach (GameEntity lEntity in Items.Values)
        {
            LevelNode lNode = lEntity as LevelNode;
            if (lNode != null)
            {
                // Only the node's name is upper-cased, so a match needs pOldName passed
                // upper-case; both values go through property setters, each reporting its own
                // change.
                if (lNode.DestinationMapName.ToUpper() == pOldName)
                {
                    lNode.DestinationMapName = pNewName;
                    lNode.UnlockedByMapName = pUnlockedBy;
                }
            }
        }
    }

    public void ReportAll(IGameSession pSession)
    {
        foreach (GameEntity lEntity in Items.Values)
        {
            // The static type here is GameEntity, so the session's Link(GameEntity) overload runs
            // even for segments.
            pSession.Link(lEntity);
        }
    }

    public void ApplyLockedStates()
    {
        foreach (GameEntity lEntity in Items.Values)
        {
            lEntity.Reset();
        }
    }

    /// <summary>
    /// Left empty, so reporting a plain entity to this group links nothing.
    /// </summary>
    public void Link(GameEntity pEntity)
    {
    }

    public void Link(Segment pSegment)
    {
        foreach (GameEntity lEntity in Items.Values)
        {
            SizedEntity lSized = lEntity as SizedEntity;
            // The segment's end must lie inside the entity within a 0.5 tolerance, and the segment
            // itself is never its own child.
            if (lSized != null && lEntity.IsTriggerable && lEntity != pSegment && lSized.ContainsPoint(pSegment.End, 0.5f))
            {
                pSegment.AddChild(lEntity);
            }
        }
    }

    /// <summary>
    /// A SizedEntity gets only the position-and-size check and returns early; otherwise a
    /// PositionedPart is checked on position alone, and any other entity is accepted unchecked.
    /// </summary>
    private void CheckDuplicate(GameEntity pEntity)
    {
        SizedEntity lSized = pEntity as SizedEntity;
        if (lSized != null)
        {
            CheckSizedDuplicate(lSized);
            return;
        }
        PositionedPart lPositioned = pEntity as PositionedPart;
        if (lPositioned != null)
        {
            CheckPositionedDuplicate(lPositioned);
        }
    }

    private void CheckSizedDuplicate(SizedEntity pItem)
    {
        foreach (GameEntity lEntity in Items.Values)
        {
            SizedEntity lSized = lEntity as SizedEntity;
            // Exact float comparison, so an entity moved even slightly from an existing one is
            // accepted.
            if (lSized != null && pItem.PositionX == lSized.PositionX && pItem.PositionY == lSized.PositionY && pItem.Width == lSized.Width && pItem.Height == lSized.Height)
            { throw new EntityDefinitionException("The new line has the same coordinates as a browse column."); }
        }
    }

    private void CheckPositionedDuplicate(PositionedPart pItem)
    {
        foreach (GameEntity lEntity in Items.Values)
        {
            PositionedPart lPositioned = lEntity as PositionedPart;
            if (lPositioned != null && pItem.PositionX == lPositioned.PositionX && pItem.PositionY == lPositioned.PositionY)
            { throw new EntityDefinitionException(StringTable.Get(12112)); }
        }
    }
}
