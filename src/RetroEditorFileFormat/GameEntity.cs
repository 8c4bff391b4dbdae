/*
 * Abstract base for every world entity. It holds the owning Level, an editor selection flag and a
 * list of children for switch propagation. Subclasses supply simulation, rendering, hit testing,
 * copying and event handling, and the optional hooks default to doing nothing or returning false.
 */
using System.Collections.Generic;

internal abstract class GameEntity
{
    private Level world;

    private bool selected;

    public abstract void Update(float scale);
    public abstract string Description
    {
        get;
    }

    public abstract void Simulate(float elapsed);

    public abstract bool IntersectsRect(IBounds viewPort, float marginX, float marginY);

    public abstract void Render(IRenderContext renderContext, IMeshWriter mesh, bool editing);

    public abstract bool IsSolid
    {
        get;
    }

    public abstract bool IsInteractive
    {
        get;
    }


    public abstract void HandleEvent(RatController controller, IMotionTracker tracker);

    public abstract bool IntersectsCircle(Vector center, float radius);
    public abstract bool IntersectsSegment(Vector start, Vector end);
    public abstract void DrawOutline(IRenderContext renderContext, ISpriteBatch spriteBatch);
    public abstract GameEntity CopyAt(Vector offset);

    /// <summary>
    /// Filled only by AddChild and read only by PropagateSwitch.
    /// </summary>
    private List<GameEntity> children = new List<GameEntity>();

    ///<summary>
    ///Main Constructor
    ///</summary>
    public GameEntity(Level world) : base()
    {
        this.world = world;
    }

    public Level World
    {
        get
        {
            return world;
        }
    }

    public virtual void SaveState(ISettingsWriter context)
    {
    }

    /// <summary>
    /// Copies through CopyAt with a zero offset, so it throws for any subclass whose CopyAt throws.
    /// </summary>
    public GameEntity Snapshot()
    {
        return CopyAt(new Vector(0, 0));
    }

    public virtual void OnSwitchChanged(SwitchStates ss, float duration, uint depth)
    {
    }

    public virtual bool IsTriggerable
    {
        get
        {
            return false;
        }
    }

    public virtual bool IsResettable
    {
        get
        {
            return false;
        }
    }

    public void AddChild(GameEntity actor)
    {
        this.children.Add(actor);
    }

    /// <summary>
    /// Sends a switch change to each direct child with 8 added to the duration and depth raised by
    /// one. Children that propagate further continue the chain, and the depth limit of 100 stops
    /// cycles between entities. For example, a call at depth 0 reaches children at depth 1, while a
    /// call at depth 99 reaches none.
    /// </summary>
    protected void PropagateSwitch(SwitchStates ss, float duration, uint depth)
    {
        depth++;
        if (depth < 100)
        {
            foreach (var actor in children)
            {
                actor.OnSwitchChanged(ss, duration + 8, depth);
            }
        }
    }

    public virtual void Reset()
    {
    }

    public virtual void DrawOverlay(IRenderContext renderContext, ISpriteBatch spriteBatch, bool editing)
    {
    }

    public void Deselect()
    {
        selected = false;
    }

    public void Toggle()
    {
        selected = !selected;
    }

    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
        }
    }

    public enum SwitchStates
    {
        [Id(180)]
        Off,
        [Id(181)]
        On,
    }

    public enum YesNo
    {
        [Id(178)]
        No,
        [Id(179)]
        Yes,
    }
}
