/*
 * Holds a level's entities of one kind in a string-keyed dictionary and runs the editor and game
 * passes over them: selection, building undoable action pairs, drawing, ticking, rat interaction
 * and XML writing. Subclasses decide how Add and Remove guard entries and mark the level changed,
 * and the action builders here only capture lambdas that call those two methods later. Selection
 * lives in each entity's Selected flag, so the selection methods, SelectedCount and the action
 * builders all read the same flags. Every pass walks the entries in the dictionary's enumeration
 * order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

abstract class EntityCollection<T> where T : GameEntity
{
    /// <summary>
    /// Owning level, handed to subclasses through World so their Add and Remove can set its
    /// modified flag.
    /// </summary>
    private Level mWorld;
    public abstract void Add(string pKey, T pItem);
    public abstract void Remove(string pKey);
    /// <summary>
    /// Keys are unique because Dictionary.Add throws on a key already present, which the action
    /// builders below depend on.
    /// </summary>
    private Dictionary<string, T> mItems = new Dictionary<string, T>();

    public EntityCollection(Level pWorld)
    {
        mWorld = pWorld;
    }

    protected Level World
    {
        get { return mWorld; }
    }

    protected Dictionary<string, T> Items
    {
        get { return mItems; }
    }

    protected virtual void OnRemoved(GameEntity pEntity)
    {

    }

    protected virtual void OnAdded(GameEntity pEntity)
    {

    }

    /// <summary>
    /// Passes the factor to each entity's Update; for a Segment that scales both endpoints.
    /// </summary>
    public virtual void ScaleAll(float pScale)
    {
        foreach (T lEntity in mItems.Values)
        {
            lEntity.Update(pScale);
        }
    }

    #region Selection

    /// <summary>
    /// Single and Toggle both replace each entity's selection with whether it crosses the pFrom to
    /// pTo segment, so a drag never flips anything. On only adds hits and Off only clears hits, and
    /// entities that are missed keep their state.
    /// </summary>
    public void SetSelectionInRegion(Vector pFrom, Vector pTo, LevelStatus pStatus)
    {
        foreach (T lEntity in mItems.Values)
        {
            switch (pStatus)
            {
                case LevelStatus.Single:
                case LevelStatus.Toggle:
                    lEntity.Selected = lEntity.IntersectsSegment(pFrom, pTo);
                    break;
                case LevelStatus.On:
                    if (lEntity.IntersectsSegment(pFrom, pTo))
                    { lEntity.Selected = true; }
                    break;
                case LevelStatus.Off:
                    if (lEntity.IntersectsSegment(pFrom, pTo))
                    { lEntity.Selected = false; }
                    break;
            }
        }
    }

    /// <summary>
    /// Hits are set, toggled or cleared by mode, and in Single mode every miss is also deselected,
    /// so one click leaves only the hit entities selected. Returns true if at least one entity was
    /// hit, even when Off cleared it.
    /// </summary>
    public bool TrySelectAt(Vector pLocation, float pTolerance, LevelStatus pStatus)
    {
        bool lFound = false;
        foreach (T lEntity in mItems.Values)
        {
            if (lEntity.IntersectsCircle(pLocation, pTolerance))
            {
                switch (pStatus)
                {
                    case LevelStatus.Single:
                        lEntity.Selected = true;
                        break;
                    case LevelStatus.Toggle:
                        lEntity.Toggle();
                        break;
                    case LevelStatus.On:
                        lEntity.Selected = true;
                        break;
                    case LevelStatus.Off:
                        lEntity.Selected = false;
                        break;
                }
                lFound = true;
            }
            else if (pStatus == LevelStatus.Single)
            {
                lEntity.Selected = false;
            }
        }
        return lFound;
    }

    public void SelectAll()
    {
        foreach (T lEntity in mItems.Values)
        {
            lEntity.Selected = true;
        }
    }

    /// <summary>
    /// Counted afresh on each read by walking every entity.
    /// </summary>
    public uint SelectedCount
    {
        get
        {
            uint lCount = 0u;
            foreach (T lEntity in mItems.Values)
            {
                if (lEntity.Selected)
                {
                    lCount++;
                }
            }
            return lCount;
        }
    }

    /// <summary>
    /// Gives the first selected entity in enumeration order and leaves pSelected untouched when
    /// none is selected.
    /// </summary>
    public bool TryGetSelected(ref object pSelected)
    {
        foreach (T lEntity in mItems.Values)
        {
            if (lEntity.Selected)
            {
                pSelected = lEntity;
                return true;
            }
        }
        return false;
    }

    public void ResetAll()
    {
        foreach (T lEntity in mItems.Values)
        {
            lEntity.Deselect();
        }
    }

    /// <summary>
    /// True only for a selected entity within pTolerance of pLocation; unselected hits are ignored.
    /// </summary>
    public bool IsSelectedAt(Vector pLocation, float pTolerance)
    {
        foreach (T lEntity in mItems.Values)
        {
            if (lEntity.Selected && lEntity.IntersectsCircle(pLocation, pTolerance))
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Actions

    /// <summary>
    /// For each selected entity a selected copy shifted by pOffset is made now, and two pairs are
    /// queued under the original key: one in pRemoveActions whose delegates both remove that key,
    /// one in pAddActions that adds either the copy or the original. The subclasses' Add uses
    /// Dictionary.Add, which throws on a key already present, so a remove pair must run before its
    /// add pair. Example: key "L3" with offset (5,0) gives a copy 5 units right, stored back under
    /// "L3".
    /// </summary>
    public void CollectActions(Vector pOffset, ActionList pAddActions, ActionList pRemoveActions)
    {
        foreach (string lKey in mItems.Keys)
        {
            T lOriginal = mItems[lKey];
            if (lOriginal.Selected)
            {
                // Copied into a local that each lambda captures, so every queued delegate keeps
                // its own entity's key.
                string lActionKey = lKey;
                // CopyAt returns a GameEntity, so the cast assumes each entity copies to the
                // collection's own type.
                T lCopy = (T)lOriginal.CopyAt(pOffset);
                lCopy.Selected = true;
                pRemoveActions.Add(new ActionPair(() => Remove(lActionKey), () => Remove(lActionKey)));
                pAddActions.Add(new ActionPair(() => Add(lActionKey, lCopy), () => Add(lActionKey, lOriginal)));
            }
        }
    }

    public void BindRemoveHandlers(ActionList pActions)
    {
        foreach (string lKey in mItems.Keys)
        {
            T lEntity = mItems[lKey];
            if (lEntity.Selected)
            {
                string lActionKey = lKey;
                // The first delegate removes the entity and the second re-adds the very same
                // instance under the same key.
                pActions.Add(new ActionPair(() => Remove(lActionKey), () => Add(lActionKey, lEntity)));
            }
        }
    }

    /// <summary>
    /// Finds pOld by reference, not by equality, and returns false with nothing queued when it is
    /// absent. On a match it queues a pair that removes the key either way, then a pair that
    /// re-adds either the snapshot or pNew under that key and marks it selected.
    /// </summary>
    public bool ReplaceEntity(GameEntity pOld, GameEntity pNew, ActionList pActions)
    {
        // Taken before anything else so it keeps pOld's state as it is at call time.
        GameEntity lSnapshot = pOld.Snapshot();
        foreach (string lKey in mItems.Keys)
        {
            if (ReferenceEquals(mItems[lKey], pOld))
            {
                string lActionKey = lKey;
                OnAdded(pOld);
                OnRemoved(pNew);
                pActions.Add(new ActionPair(() => Remove(lActionKey), () => Remove(lActionKey)));
                pActions.Add(new ActionPair(
                    () => { Add(lActionKey, (T)lSnapshot); lSnapshot.Selected = true; },
                    () => { Add(lActionKey, (T)pNew); pNew.Selected = true; }));
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Draw

    /// <summary>
    /// When pContext.IsReady is true every entity is drawn; otherwise only those that
    /// IntersectsRect reports as overlapping the game view, shifted by the context origin.
    /// </summary>
    public virtual void Draw(IRenderContext pContext, IMeshWriter pWriter, bool pEditing)
    {
        IBounds lView = GameEngine.Instance.Game.Bounds;
        foreach (T lEntity in mItems.Values)
        {
            if (pContext.IsReady || lEntity.IntersectsRect(lView, pContext.OriginX, pContext.OriginY))
            {
                lEntity.Render(pContext, pWriter, pEditing);
            }
        }
    }

    public virtual void DrawLabels(IRenderContext pContext, ISpriteBatch pBatch, bool pEditing)
    {
        foreach (T lEntity in mItems.Values)
        {
            lEntity.DrawOverlay(pContext, pBatch, pEditing);
        }
    }

    public void DrawSelection(IRenderContext pContext, ISpriteBatch pBatch)
    {
        foreach (T lEntity in mItems.Values)
        {
            lEntity.DrawOutline(pContext, pBatch);
        }
    }

    #endregion

    public void Tick(float pElapsed)
    {
        foreach (T lEntity in mItems.Values)
        {
            lEntity.Simulate(pElapsed);
        }
    }

    /// <summary>
    /// Only entities reporting IsSolid get HandleEvent, so a ColorZone or a locked LevelNode is
    /// skipped.
    /// </summary>
    public void HandleInteraction(RatController pRat, IMotionTracker pTracker)
    {
        foreach (T lEntity in mItems.Values)
        {
            if (lEntity.IsSolid)
            {
                lEntity.HandleEvent(pRat, pTracker);
            }
        }
    }

    /// <summary>
    /// One element per entry, named by the entity's Description and holding the key as text; the
    /// entity's own fields go to pSettings through SaveState between the start tag and the key
    /// text.
    /// </summary>
    public void WriteEntries(ISettingsWriter pSettings, XmlWriter pWriter)
    {
        foreach (string lKey in mItems.Keys)
        {
            T lEntity = mItems[lKey];
            pWriter.WriteStartElement(lEntity.Description);
            lEntity.SaveState(pSettings);
            pWriter.WriteString(lKey);
            pWriter.WriteEndElement();
        }
    }

    /// <summary>
    /// Sums the character codes of all keys into an unsigned total that wraps on overflow. Order is
    /// ignored, so "ab" and "ba" both give 97 + 98 = 195.
    /// </summary>
    public uint ComputeKeyChecksum()
    {
        uint lTotal = 0u;
        foreach (string lKey in mItems.Keys)
        {
            for (int i = 0; i < lKey.Length; i++)
            {
                char lCheck = lKey[i];
                lTotal += lCheck;
            }
        }
        return lTotal;
    }
}
