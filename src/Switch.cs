/*
 * A segment is solid and interactive only while On, and touching one of its endpoints then defeats
 * the rat and ends time tracking. Simulate fades its alpha in or out by 0.1 per tick to follow the
 * state. While On, Simulate also schedules a looping sound at the rat's distance from the nearer
 * endpoint. Switch signals set the state directly, while editor changes go through Snapshot and
 * World.OnPropertyChanged.
 */
using System;

class Switch : Segment
{
  float rAlphaPercentage;

  protected const string SwitchStateKey = "switchstate";

  SwitchStates ssSwitchState = SwitchStates.On;
  Glimmer shimmer = new Glimmer();

  public Switch(Level level, float x1, float y1, float x2, float y2, SwitchStates ssSwitchState) :
    base(level, x1, y1, x2, y2) { this.ssSwitchState = ssSwitchState; }

  public Switch(Level level, ISettingsReader reader) : base(level, reader)
  {
    ssSwitchState = (SwitchStates)Enum.Parse(typeof(SwitchStates), reader.ReadString(StringTable.Get(12269), StringTable.Get(8209)));
  }

  public override void SaveState(ISettingsWriter writer)
  {
    base.SaveState(writer);
    writer.WriteString(StringTable.Get(12269), SwitchState.ToString());
  }

  public override GameEntity CopyAt(Vector offset)
  {
    return new Switch(World, Start.X + offset.X, Start.Y + offset.Y, End.X + offset.X, End.Y + offset.Y, SwitchState);
  }

  public override string Description { get { return StringTable.Get(11501); } }
  public override uint Category { get { return 2u; } }
  public override float Width { get { return FixedValues.Setting11; } }

  [Editor(173u)]
  public SwitchStates SwitchState
  {
    get { return ssSwitchState; }
    set
    {
      if (ssSwitchState != value)
      {
        Switch previous = (Switch)Snapshot();
        ssSwitchState = value;
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  public override void Simulate(float gameTime)
  {
    glow.Value -= 0.01f;
    shimmer.Phase += 0.02f;

    if (ssSwitchState == SwitchStates.On)
    {
      // Ten steps of 0.1 do not add up to exactly 1 in float arithmetic, so the value is clamped
      // after stepping; the same holds for the fade-out toward 0.
      if (rAlphaPercentage < 1f) rAlphaPercentage += 0.1f;
      if (rAlphaPercentage > 1f) rAlphaPercentage = 1f;

      float fClosest, fCurve;
      float xPlayer = GameSession.Instance.Rat.Position.X;
      float yPlayer = GameSession.Instance.Rat.Position.Y;
      float testClosestFirst = Geometry.Distance(Start.X - xPlayer, Start.Y - yPlayer);
      float testClosestNext = Geometry.Distance(End.X - xPlayer, End.Y - yPlayer);

      // On a tie the End distance is used; only the nearer endpoint sets the sound's distance.
      if (testClosestFirst < testClosestNext)
      {
        fClosest = testClosestFirst;
      }
      else
      {
        fClosest = testClosestNext;
      }
      // As glow rises from 0 to 1, the curve value moves from the first Oscillate range (15 to 35)
      // toward the second (55 to 75), and shimmer's phase drives both.
      fCurve = glow.Lerp(shimmer.Oscillate(15f, 35f), shimmer.Oscillate(55f, 75f));
      GameEngine.Instance.Audio.ScheduleLoopAtDistance(2u, 3u, fCurve, 75f, fClosest, 1f);
      return;
    }

    if (rAlphaPercentage > 0f) rAlphaPercentage -= 0.1f;
    if (rAlphaPercentage < 0f) rAlphaPercentage = 0f;
  }

  public override bool IsTriggerable { get { return true; } }

  public override void OnSwitchChanged(SwitchStates state, float duration, uint depth)
  {
    // Unlike the SwitchState setter, this takes no snapshot, raises no property change and does
    // not pass the signal on.
    ssSwitchState = state;
  }

  public override void Render(IRenderContext context, IMeshWriter mesh, bool editing)
  {
    // In the editor the fade is bypassed, so On shows at full alpha and Off at 0.35.
    if (editing)
    {
      if (ssSwitchState == SwitchStates.On)
      {
        rAlphaPercentage = 1f;
      }
      else
      {
        rAlphaPercentage = 0.35f;
      }
    }

    float fThickness = glow.Lerp(shimmer.Oscillate(FixedValues.Setting07, FixedValues.Setting08), shimmer.Oscillate(FixedValues.Setting09, FixedValues.Setting10));
    context.DrawSprite(mesh, 3u, Start.X, Start.Y, End.X, End.Y, fThickness, new Rgba(rAlphaPercentage));
  }

  public override bool IsSolid { get { return ssSwitchState == SwitchStates.On; } }
  public override bool IsInteractive { get { return ssSwitchState == SwitchStates.On; } }

  public override void HandleEvent(RatController rat, IMotionTracker tracker)
  {
    Vector hitPoint = new Vector(rat.Position);
    // HitTestEndpoint is evaluated first; the rat's interactive check only matters once its
    // contact radius reaches an endpoint.
    if (HitTestEndpoint(rat.Position, RatController.ContactRadius, out hitPoint) && rat.IsInteractive)
    {
      glow.Value = 1f;
      rat.BeginDefeat(tracker);
      GameSession.Instance.EndTimeTracking();
    }
  }

  public override void OnHit(bool hit)
  {
    if (hit)
    {
      glow.Value += 0.03f;
    }
  }

  public override bool BlocksParticles { get { return false; } }
}
