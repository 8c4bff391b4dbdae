/*
 * A rectangular switchable part counts On signals and sends its configured state once the count
 * reaches the required number. Activate increments the count on On and resets it to zero on Off.
 * Render draws a grid built from the required and received counts, tinted by the state it sends,
 * with a glow while Timer is above zero. The required count and the sent state are saved in
 * settings and edited through Snapshot and World.OnPropertyChanged.
 */
using System;
using System.Text;

class SignalCounter : SwitchablePart
{
  int iSignalsRequired;
  SwitchStates ssSwitchStateSent;
  int iSignalsReceived;

  protected const string SignalsRequiredKey = "signalsrequired";
  protected const string SwitchStateSentKey = "switchstatesent";

  StringBuilder sbCount = new StringBuilder(6);

  public SignalCounter(Level level, float x, float y, float width, float height, int signalsRequired, SwitchStates switchStateSent) : base(level, x, y, width, height)
  {
    iSignalsRequired = signalsRequired;
    ssSwitchStateSent = switchStateSent;
    Validate();
  }

  public SignalCounter(Level level, ISettingsReader reader) : base(level, reader)
  {
    // A missing count entry reads as 2, and Enum.Parse throws if the stored state text is not a
    // SwitchStates name.
    iSignalsRequired = reader.ReadInt(StringTable.Get(8210), 2);
    ssSwitchStateSent = (SwitchStates)Enum.Parse(typeof(SwitchStates), reader.ReadString(StringTable.Get(8194), StringTable.Get(8242)));
    Validate();
  }

  public override string Description { get { return StringTable.Get(11700); } }

  public override void SaveState(ISettingsWriter writer)
  {
    base.SaveState(writer);
    writer.WriteString(StringTable.Get(8210), SignalsRequired.ToString(System.Globalization.CultureInfo.InvariantCulture));
    writer.WriteString(StringTable.Get(8194), SwitchStateSetting.ToString());
  }

  [Editor(161u)]
  public int SignalsRequired
  {
    get { return iSignalsRequired; }
    set
    {
      // Negative counts are stored as 0, which makes the first On signal fire at once, since 1 >=
      // 0.
      if (value < 0)
      {
        value = 0;
      }
      if (iSignalsRequired != value)
      {
        SignalCounter previous = (SignalCounter)Snapshot();
        iSignalsRequired = value;
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  [Editor(174u)]
  public SwitchStates SwitchStateSetting
  {
    get { return ssSwitchStateSent; }
    set
    {
      if (ssSwitchStateSent != value)
      {
        SignalCounter previous = (SignalCounter)Snapshot();
        ssSwitchStateSent = value;
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  void Validate()
  {
    if (Width <= 0f || Height <= 0f)
    {
      throw new EntityDefinitionException(StringTable.Get(8254));
    }
  }

  public override void Activate(SwitchStates state, uint depth)
  {
    if (state == SwitchStates.On)
    {
      // With 2 required, the first On makes the count 1 and raises Timer to at least 0.5, and the
      // second makes it 2 and fires. The count is not reset after firing, so each further On fires
      // again until an Off sets it back to 0.
      iSignalsReceived++;
      if (iSignalsReceived >= iSignalsRequired)
      {
        PropagateSwitch(ssSwitchStateSent, Duration, depth);
        Timer.Value = 1f;
        GameEngine.Instance.Audio.PlayEffect(1u, 5u, 60f, 1f);
        return;
      }
      // A partial count lifts Timer to 0.5 but never lowers a brighter glow left by an earlier
      // firing.
      if (Timer.Value < 0.5f)
      {
        Timer.Value = 0.5f;
      }
    }
    else
    {
      iSignalsReceived = 0;
    }
  }

  public override bool IsTriggerable { get { return true; } }
  public override bool IsResettable { get { return true; } }

  public override void Render(IRenderContext context, IMeshWriter mesh, bool editing)
  {
    Rgb tint = SecondaryTint;
    if (ssSwitchStateSent == SwitchStates.On)
    {
      tint = AccentTint;
    }
    context.DrawActorGrid(mesh, PositionX, PositionY, PositionX + Width, PositionY + Height, FixedValues.Setting17, FixedValues.Setting18, Timer.Lerp(0.5f, 1f), PrimaryTint, tint, iSignalsRequired, iSignalsReceived, true, true);
    if (Timer.Value > 0f)
    {
      float outer = Timer.Lerp(FixedValues.Setting17, FixedValues.Setting21);
      float inner = Timer.Lerp(FixedValues.Setting18, FixedValues.Setting22);
      context.DrawActorGrid(mesh, PositionX, PositionY, PositionX + Width, PositionY + Height, outer, inner, Timer.Value * 0.65f, tint, tint, iSignalsRequired, iSignalsReceived, false, true);
    }
  }

  public override void DrawOverlay(IRenderContext context, ISpriteBatch batch, bool editing)
  {
    if (editing)
    {
      // Setting Length to 0 reuses the same buffer for the required-count text each time the
      // editor overlay is drawn.
      sbCount.Length = 0;
      sbCount.Append(iSignalsRequired);
      DrawText(context, batch, sbCount, new Rgba(255, 192, 255, 192));
    }
  }

  public override GameEntity CopyAt(Vector offset)
  {
    return new SignalCounter(World, PositionX + offset.X, PositionY + offset.Y, Width, Height, iSignalsRequired, ssSwitchStateSent);
  }
}
