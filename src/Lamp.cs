/// <summary>
/// Draws a non-solid segment that lights up when a switch signal reaches it and then fades over the
/// signal's duration. OnSwitchChanged records the state and duration, sets glow to 1 and passes the
/// signal on. Simulate lowers glow by 1/duration per tick. Render blends the sprite toward the
/// accent tint after an On signal, or toward the secondary tint after Off, and adds a halo while
/// glow is nonzero.
/// </summary>
class Lamp : Segment
{
  SwitchStates ssLastState;

  protected const string AlphaPercentageKey = "alphapercentage";

  float fDuration = 40f;

  public Lamp(Level level, float x1, float y1, float x2, float y2) : base(level, x1, y1, x2, y2) { }
  public Lamp(Level level, ISettingsReader reader) : base(level, reader) { }

  public override void SaveState(ISettingsWriter writer)
  {
    base.SaveState(writer);
  }

  public override GameEntity CopyAt(Vector offset)
  {
    return new Lamp(World, Start.X + offset.X, Start.Y + offset.Y, End.X + offset.X, End.Y + offset.Y);
  }

  public override string Description { get { return StringTable.Get(11579); } }
  public override bool IsTriggerable { get { return true; } }

  /// <summary>
  /// Glow starts at 1 here; with the default duration of 40, it takes 40 Simulate ticks to drop by
  /// 1.
  /// </summary>
  public override void OnSwitchChanged(SwitchStates state, float duration, uint depth)
  {
    ssLastState = state;
    fDuration = duration;
    glow.Value = 1f;
    PropagateSwitch(state, duration, depth);
  }

  public override bool IsResettable { get { return true; } }

  public override void Simulate(float gameTime)
  {
    glow.Value -= 1f / fDuration;
  }

  public override void Render(IRenderContext context, IMeshWriter mesh, bool editing)
  {
    // The base alpha runs from 0.5 to 0.85 with glow, and the blend toward the signal colour is
    // glow times 100 percent, so a glow of 0.25 mixes in 25 percent.
    float alpha = glow.Lerp(0.5f, 0.85f);
    Rgba color = new Rgba(SwitchablePart.PrimaryTint, alpha);
    if (glow.Value != 0f)
    {
      if (ssLastState == SwitchStates.On)
      {
        color = color.LerpPercent(new Rgba(SwitchablePart.AccentTint, alpha), glow.Value * 100f);
      }
      else
      {
        color = color.LerpPercent(new Rgba(SwitchablePart.SecondaryTint, alpha), glow.Value * 100f);
      }
    }
    context.DrawSprite(mesh, 9u, Start.X, Start.Y, End.X, End.Y, FixedValues.Setting23, color);

    if (glow.Value != 0f)
    {
      Rgb tint = SwitchablePart.SecondaryTint;
      if (ssLastState == SwitchStates.On)
      {
        tint = SwitchablePart.AccentTint;
      }
      Rgba halo = new Rgba(tint, glow.Value * 0.4f);
      context.DrawSprite(mesh, 8u, Start.X, Start.Y, End.X, End.Y, glow.Lerp(FixedValues.Setting23, FixedValues.Setting25), halo);
      context.DrawIcon(mesh, 6u, Start.X, Start.Y, glow.Lerp(FixedValues.Setting24, FixedValues.Setting26), halo);
    }
  }

  public override bool IsSolid { get { return false; } }
  public override bool BlocksParticles { get { return false; } }
}
