/*
 * Wraps a Level for editing: each change runs as an ActionList group kept on undo and redo stacks,
 * and each one marks the map modified. Perform runs a new group, stacks it for undo and empties
 * the redo stack, while Undo and Redo move the newest group between the stacks. Selecting, moving
 * and deleting are handed to each of the level's sessions, which fill the groups the editor then
 * performs.
 */
using System.Collections.Generic;

// The map being edited in the map editor, with its undo and redo history.
class DocumentHost : Level
{
    /// <summary>
    /// Radius within which a tap or drag start hits an entity, in the coordinates ToScreen returns.
    /// </summary>
    private const float SelectRadius = 2.5f;
    private readonly float scale = 1f;

    private List<ActionList> undoList = new List<ActionList>();
    private List<ActionList> redoList = new List<ActionList>();

    public DocumentHost()
    {
    }

    public DocumentHost(LevelId id, string name, bool mustExist)
    {
        // Loads with the fourth argument false and no variable table, where PlayableLevel passes
        // true and its variables.
        Load(id, name, mustExist, false, null);
    }

    public void SaveTo(LevelId id, string name)
    {
        Save(id, name);
    }

    #region Undo

    private void Perform(ActionList actions)
    {
        // If any pair throws EntityDefinitionException the whole group is undone and nothing is
        // stacked, so the history and the modified flag stay as they were.
        try
        {
            actions.Redo();
        }
        catch (EntityDefinitionException)
        {
            // An entity that may not be placed (e.g. on top of another) is left out.
            actions.Undo();
            return;
        }
        undoList.Add(actions);
        // A new change makes the redo history unreachable, so it is dropped.
        redoList.Clear();
        IsModified = true;
    }

    public void Execute(Callback action, Callback undo)
    {
        ActionList actions = new ActionList();
        actions.Add(new ActionPair(() => action(), () => undo()));
        Perform(actions);
    }

    public void Undo()
    {
        if (undoList.Count == 0)
        {
            return;
        }
        // The newest group leaves the undo stack for the redo stack; Redo mirrors this, so
        // alternating calls move the same group back and forth.
        ActionList actions = undoList[undoList.Count - 1];
        undoList.RemoveAt(undoList.Count - 1);
        actions.Undo();
        redoList.Add(actions);
        IsModified = true;
    }

    public void Redo()
    {
        if (redoList.Count == 0)
        {
            return;
        }
        ActionList actions = redoList[redoList.Count - 1];
        redoList.RemoveAt(redoList.Count - 1);
        actions.Redo();
        undoList.Add(actions);
        IsModified = true;
    }

    /// <summary>
    /// The property edit is already applied, so the group is only recorded, not run; the first
    /// session whose ReplaceEntity returns true ends the search, and the map is marked modified
    /// even when nothing was recorded.
    /// </summary>
    public override void OnPropertyChanged(GameEntity entity, GameEntity previous)
    {
        ActionList actions = new ActionList();
        foreach (IGameSession session in Sessions)
        {
            if (session.ReplaceEntity(entity, previous, actions))
            {
                break;
            }
        }
        if (actions.Count > 0)
        {
            undoList.Add(actions);
            redoList.Clear();
        }
        IsModified = true;
    }

    #endregion

    #region Entities

    public void AddWire(string key, Segment segment)
    {
        Wires.Add(key, segment);
    }

    public void RemoveWire(string key)
    {
        Wires.Remove(key);
    }

    public void AddLine(string key, Segment segment)
    {
        Lines.Add(key, segment);
    }

    public void RemoveLine(string key)
    {
        Lines.Remove(key);
    }

    public void RemoveEntity(string key)
    {
        Entities.Remove(key);
    }

    #endregion

    #region Selection

    public void ClearSelection()
    {
        foreach (IGameSession session in Sessions)
        {
            session.ResetAll();
        }
    }

    public void DrawSelectionLine(IRenderContext context, ISpriteBatch batch, TouchState touch)
    {
        TouchState area = context.ToScreen(touch, false);
        context.DrawBox(batch, area.StartX, area.StartY, area.EndX, area.EndY, true);
    }

    // A tap selects at a point, a drag selects what the dragged line crosses;
    // a drag that starts on a selected entity moves the selection instead.
    // (A touch's End is where it went down, its Start where it is now.)
    public void ApplySelection(IRenderContext context, TouchState touch, LevelStatus status)
    {
        TouchState area = context.ToScreen(touch, false);
        // Swapped so start is where the touch went down and end where it is now.
        Vector start = new Vector(area.EndX, area.EndY);
        Vector end = new Vector(area.StartX, area.StartY);
        if (start == end)
        {
            foreach (IGameSession session in Sessions)
            {
                session.TrySelectAt(start, SelectRadius, status);
            }
        }
        else if (Wires.IsSelectedAt(start, SelectRadius) || Lines.IsSelectedAt(start, SelectRadius) || Entities.IsSelectedAt(start, SelectRadius))
        {
            // The move offset comes from the snapped conversion, while the hit test above used the
            // unsnapped start; e.g. down at (2, 3) and now at (7, 3) gives an offset of (5, 0).
            TouchState snapped = context.ToScreen(touch, true);
            Vector offset = new Vector(snapped.StartX - snapped.EndX, snapped.StartY - snapped.EndY);
            ActionList removeActions = new ActionList();
            ActionList addActions = new ActionList();
            foreach (IGameSession session in Sessions)
            {
                session.CollectActions(offset, addActions, removeActions);
            }
            // Appending the adds after the removes keeps each removal ahead of the re-add under
            // the same key, in both Redo and Undo.
            removeActions.Add(addActions);
            // Going through Perform means one entity that may not be placed rolls back the whole
            // move.
            Perform(removeActions);
        }
        else
        {
            foreach (IGameSession session in Sessions)
            {
                session.SetSelectionInRegion(start, end, status);
            }
        }
    }

    public void SelectAll()
    {
        foreach (IGameSession session in Sessions)
        {
            session.SelectAll();
        }
    }

    public uint ReadoutValue
    {
        get { return Wires.SelectedCount + Lines.SelectedCount + Entities.SelectedCount; }
    }

    // Deletes the selected entities.
    public void DeleteSelected()
    {
        ActionList actions = new ActionList();
        foreach (IGameSession session in Sessions)
        {
            session.BindRemoveHandlers(actions);
        }
        // With nothing selected no empty group is put on the undo stack.
        if (actions.Count > 0)
        {
            Perform(actions);
        }
    }

    // What the property panel edits: the first selected entity, else the map itself.
    public object Stats
    {
        get
        {
            object selected = null;
            foreach (IGameSession session in Sessions)
            {
                // The first session that reports a selection wins; later sessions are not asked.
                if (session.TryGetSelected(ref selected))
                {
                    return selected;
                }
            }
            return this;
        }
    }

    // Size of the rat drawn in the editor relative to the map.
    public float Scale
    {
        get { return scale; }
    }

    #endregion
}
