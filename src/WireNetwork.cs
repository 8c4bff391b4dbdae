/*
 * Holds the level's segments by name and keeps junction markers at their endpoints, one for each
 * point and category. Adding or removing a segment updates the junctions through OnAdded and
 * OnRemoved, and Draw renders the junctions after the segments. The Link methods attach
 * triggerable segments as children of an entity or a segment when their endpoints lie within 0.5
 * of it.
 */
using System.Collections.Generic;
using System.Linq;

class WireNetwork : EntityCollection<Segment>, IGameSession
{
  List<Junction> junctions = new List<Junction>();

  public WireNetwork(Level level) : base(level) { }

  public override void Add(string name, Segment segment)
  {
    foreach (Segment s in Items.Values)
    {
      // Segments count as duplicates in either direction, so (0,0)-(10,0) is rejected when
      // (10,0)-(0,0) is already present.
      if (s.Start == segment.Start && s.End == segment.End || s.End == segment.Start && s.Start == segment.End)
      {
        throw new EntityDefinitionException(StringTable.Get(11854));
      }
    }
    OnAdded(segment);
    Items.Add(name, segment);
    World.IsModified = true;
  }

  public override void Remove(string name)
  {
    if (Items.Keys.Contains(name))
    {
      Segment segment = Items[name];
      // The segment must leave Items before OnRemoved runs, because RemoveJunction keeps a
      // junction while any segment in Items still uses the point; otherwise the removed segment
      // would keep both of its own junctions alive.
      Items.Remove(name);
      OnRemoved(segment);
      World.IsModified = true;
    }
  }

  protected override void OnAdded(GameEntity entity)
  {
    Segment segment = (Segment)entity;
    AddJunction(segment.Start, segment.Category, segment.Width);
    AddJunction(segment.End, segment.Category, segment.Width);
  }

  protected override void OnRemoved(GameEntity entity)
  {
    Segment segment = (Segment)entity;
    RemoveJunction(segment.Start, segment.Category);
    RemoveJunction(segment.End, segment.Category);
  }

  public override void ScaleAll(float factor)
  {
    base.ScaleAll(factor);
    // Junction points are stored apart from the segments, so they are scaled here too; their radii
    // are left unchanged.
    foreach (Junction j in junctions)
    {
      j.Apply(factor);
    }
  }

  public override void Draw(IRenderContext context, IMeshWriter mesh, bool editing)
  {
    base.Draw(context, mesh, editing);
    IBounds bounds = GameEngine.Instance.Game.Bounds;
    foreach (Junction j in junctions)
    {
      if (context.IsReady || bounds.Contains(j.Point.X - context.OriginX, j.Point.Y - context.OriginY, j.Radius))
      {
        context.DrawIcon(mesh, j.Group, j.Point.X, j.Point.Y, j.Radius);
      }
    }
  }

  public void UpdateEffectCollisions(EffectsSpawner spawner, IMotionTracker tracker)
  {
    foreach (Segment s in Items.Values)
    {
      if (s.IsInteractive)
      {
        spawner.UpdateCollisions(s.Start, s.End, s, tracker);
      }
    }
  }

  public void ReportSensors(IGameSession session)
  {
    foreach (Segment s in Items.Values)
    {
      if (s.IsResettable)
      {
        session.Link(s);
      }
    }
  }

  public void Link(GameEntity entity)
  {
    SizedEntity sized = entity as SizedEntity;
    if (sized != null)
    {
      foreach (Segment s in Items.Values)
      {
        if (s.IsTriggerable && s != entity)
        {
          // Only triggerable segments with an endpoint within 0.5 of the entity's area become its
          // children, and an entity that is not a SizedEntity links nothing.
          if (sized.ContainsPoint(s.Start, 0.5f) || sized.ContainsPoint(s.End, 0.5f))
          {
            entity.AddChild(s);
          }
        }
      }
    }
  }

  public void Link(Segment segment)
  {
    foreach (Segment s in Items.Values)
    {
      if (s.IsTriggerable && s != segment)
      {
        // The segment's End links to neighbours touching it at either of their endpoints, and its
        // Start does the same unless the segment is a Lamp, so a Lamp from A to B links to wires
        // at B but not at A.
        if (Segment.AreEndpointsClose(s.Start, segment.End, 0.5f) || Segment.AreEndpointsClose(s.End, segment.End, 0.5f)
          || !(segment is Lamp) && (Segment.AreEndpointsClose(s.Start, segment.Start, 0.5f) || Segment.AreEndpointsClose(s.End, segment.Start, 0.5f)))
        {
          segment.AddChild(s);
        }
      }
    }
  }

  void AddJunction(Vector point, uint group, float radius)
  {
    foreach (Junction j in junctions)
    {
      if (j.Point == point && j.Group == group)
      {
        // The first segment at a given point and category fixes the junction's radius; later
        // segments sharing that point add nothing.
        return; // already exists, do not add
      }
    }
    junctions.Add(new Junction(point, group, radius));
  }

  void RemoveJunction(Vector point, uint group)
  {
    foreach (Segment s in Items.Values)
    {
      if (s.Start == point || s.End == point)
      {
        if (s.Category == group)
        {
          return; // still in use
        }
      }
    }
    foreach (Junction j in junctions)
    {
      if (j.Point == point && j.Group == group)
      {
        junctions.Remove(j);
        return;
      }
    }
  }

  private class Junction
  {
    public Vector Point;
    public uint Group;
    public float Radius;

    public Junction(Vector point, uint group, float radius)
    {
      Point = point;
      Group = group;
      Radius = radius;
    }

    public void Apply(float factor)
    {
      Point.Scale(factor);
    }
  }
}
