/*
 * A rectangular switchable part rewrites each incoming switch signal according to its converter
 * type and passes the result on. Activate picks the outgoing state (inverted, fixed Off, fixed On,
 * alternating or unchanged), stores it for rendering, restarts Timer at 1 and propagates it with
 * the part's Duration. Render draws the body, an icon for each type and, while Timer is nonzero, a
 * glow coloured by the last state sent. The type is stored in settings as the enum name, and
 * editor changes go through Snapshot and World.OnPropertyChanged.
 */
using System;

class SignalConverter : SwitchablePart
{
  SignalConverterType ctConverterType;
  SwitchStates ssLastSent;

  protected const string ConverterTypeKey = "signalconvertertype";

  public SignalConverter(Level level, float x, float y, float width, float height, SignalConverterType converterType) : base(level, x, y, width, height)
  {
    ctConverterType = converterType;
    Validate();
  }

  public SignalConverter(Level level, ISettingsReader reader) : base(level, reader)
  {
    // Enum.Parse throws if the stored text is not a SignalConverterType name; ReadString's default
    // is used when the entry is missing.
    ctConverterType = (SignalConverterType)Enum.Parse(typeof(SignalConverterType), reader.ReadString(StringTable.Get(8268), StringTable.Get(8312)));
    Validate();
  }

  public override string Description { get { return StringTable.Get(11626); } }

  public override void SaveState(ISettingsWriter writer)
  {
    base.SaveState(writer);
    writer.WriteString(StringTable.Get(8268), ConverterType.ToString());
  }

  [Editor(157u)]
  public SignalConverterType ConverterType
  {
    get { return ctConverterType; }
    set
    {
      if (ctConverterType != value)
      {
        // The snapshot is taken before the field changes, so World receives the previous state
        // together with this one.
        SignalConverter previous = (SignalConverter)Snapshot();
        ctConverterType = value;
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  void Validate()
  {
    if (Width <= 0f || Height <= 0f)
    {
      throw new EntityDefinitionException(StringTable.Get(8288));
    }
  }

  public override void Activate(SwitchStates state, uint depth)
  {
    Timer.Value = 1f;
    switch (ctConverterType)
    {
      case SignalConverterType.NotGate:
        ssLastSent = state == SwitchStates.On ? SwitchStates.Off : SwitchStates.On;
        break;
      case SignalConverterType.OffSender:
        ssLastSent = SwitchStates.Off;
        break;
      case SignalConverterType.OnSender:
        ssLastSent = SwitchStates.On;
        break;
      // The two alternating types swap with each other on every activation, so starting from
      // OnOffSender the signals sent are On, Off, On and so on; because ctConverterType itself
      // changes, SaveState and the editor see the current phase.
      case SignalConverterType.OnOffSender:
        ssLastSent = SwitchStates.On;
        ctConverterType = SignalConverterType.OffOnSender;
        break;
      case SignalConverterType.OffOnSender:
        ssLastSent = SwitchStates.Off;
        ctConverterType = SignalConverterType.OnOffSender;
        break;
      default:
        // NoChange, and any unlisted value, forwards the incoming state as it is.
        ssLastSent = state;
        break;
    }
    PropagateSwitch(ssLastSent, Duration, depth);
  }

  public override bool IsTriggerable { get { return true; } }
  public override bool IsResettable { get { return true; } }

  public override void Render(IRenderContext context, IMeshWriter mesh, bool editing)
  {
    // The body is drawn flipped only for NotGate, and its alpha is the Lerp of Timer from 0.5 to
    // 1.
    context.DrawActorFlipped(mesh, PositionX, PositionY, PositionX + Width, PositionY + Height, FixedValues.Setting27, FixedValues.Setting28, Timer.Lerp(0.5f, 1f), PrimaryTint, ctConverterType == SignalConverterType.NotGate, true);
    float large = FixedValues.Setting28 * 2f;
    float small = FixedValues.Setting28 * 1.5f;
    switch (ctConverterType)
    {
      case SignalConverterType.OffSender:
        context.DrawIcon(mesh, 6u, PositionX + Width * 0.5f, PositionY + Height * 0.5f, large, new Rgba(SecondaryTint, 1f));
        break;
      case SignalConverterType.OnSender:
        context.DrawIcon(mesh, 6u, PositionX + Width * 0.5f, PositionY + Height * 0.5f, large, new Rgba(AccentTint, 1f));
        break;
      case SignalConverterType.OffOnSender:
        // Each alternating type draws its next outgoing state as the large icon: OffOnSender sends
        // Off next, shown large in the secondary tint at a third of the width, while OnOffSender
        // sends On next, shown large in the accent tint at two thirds.
        context.DrawIcon(mesh, 6u, PositionX + Width * 0.33f, PositionY + Height * 0.5f, large, new Rgba(SecondaryTint, Timer.Lerp(1f, 0.25f)));
        context.DrawIcon(mesh, 6u, PositionX + Width * 0.66f, PositionY + Height * 0.5f, small, new Rgba(AccentTint, Timer.Lerp(0.25f, 1f)));
        break;
      case SignalConverterType.OnOffSender:
        context.DrawIcon(mesh, 6u, PositionX + Width * 0.33f, PositionY + Height * 0.5f, small, new Rgba(SecondaryTint, Timer.Lerp(0.25f, 1f)));
        context.DrawIcon(mesh, 6u, PositionX + Width * 0.66f, PositionY + Height * 0.5f, large, new Rgba(AccentTint, Timer.Lerp(1f, 0.25f)));
        break;
      case SignalConverterType.NotGate:
        break;
    }
    if (Timer.Value != 0f)
    {
      float outer = Timer.Lerp(FixedValues.Setting17, FixedValues.Setting21);
      float inner = Timer.Lerp(FixedValues.Setting18, FixedValues.Setting22);
      Rgb tint = SecondaryTint;
      if (ssLastSent == SwitchStates.On)
      {
        tint = AccentTint;
      }
      context.DrawActorFlipped(mesh, PositionX, PositionY, PositionX + Width, PositionY + Height, outer, inner, Timer.Value * 0.65f, tint, ctConverterType == SignalConverterType.NotGate, true);
    }
  }

  public override GameEntity CopyAt(Vector offset)
  {
    return new SignalConverter(World, PositionX + offset.X, PositionY + offset.Y, Width, Height, ctConverterType);
  }

  public enum SignalConverterType
  {
    [Id(182u)]
    NoChange = 0,
    [Id(183u)]
    NotGate = 1,
    [Id(184u)]
    OffSender = 2,
    [Id(185u)]
    OnSender = 3,
    [Id(186u)]
    OffOnSender = 4,
    [Id(187u)]
    OnOffSender = 5,
  }
}
