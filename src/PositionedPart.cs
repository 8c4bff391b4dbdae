/// <summary>
/// Two abstract entity bases. The first keeps an x/y position that is read from and written to
/// settings under the same two table keys, with 0 used when a key is missing. Update scales that
/// position in place, and the world is flagged as modified only when the position changes through
/// the properties. The second is a sized entity that is never solid or interactive; on a switch
/// change it stores the switch duration and calls Activate, and each Simulate call lowers its meter
/// by a step derived from that duration.
/// </summary>
abstract class PositionedPart : GameEntity
{
	private float x;
	private float y;
	
	protected const string KeyX = "x";
	protected const string KeyY = "y";
	
	public PositionedPart(Level level, float x, float y) : base(level)
	{
		this.x = x;
		this.y = y;
	}
	
	public PositionedPart(Level level, ISettingsReader reader) : base(level)
	{
		this.x = reader.ReadFloat(StringTable.Get(8959), 0f);
		this.y = reader.ReadFloat(StringTable.Get(8953), 0f);
	}
	
	/// <summary>
	/// Scales both coordinates, e.g. (10, 4) with factor 0.5 becomes (5, 2), without setting
	/// World.IsModified.
	/// </summary>
	public override void Update(float factor)
	{
		this.x *= factor;
		this.y *= factor;
	}
	
	public override void SaveState(ISettingsWriter writer)
	{
		writer.WriteFloat(StringTable.Get(8959), this.x);
		writer.WriteFloat(StringTable.Get(8953), this.y);
	}
	
	public float PositionX
	{
		get
		{
			return this.x;
		}
		set
		{
			this.x = value;
			base.World.IsModified = true;
		}
	}
	
	public float PositionY
	{
		get
		{
			return this.y;
		}
		set
		{
			this.y = value;
			base.World.IsModified = true;
		}
	}
}

abstract class SwitchablePart : SizedEntity
{
	public const float DefaultSize = 32f;
	public const float DefaultMargin = 8f;
	
	BonusMeter counter = new BonusMeter(0f);
	float dimTotalTime = 32f;
	
	public SwitchablePart(Level level, float x, float y, float width, float height) : base(level, x, y, width, height)
	{
	
	}
	
	public SwitchablePart(Level level, ISettingsReader reader) : base(level, reader)
	{
		
	}
	
	public BonusMeter Timer
	{
		get
		{
			return this.counter;
		}
	}
	
	public float Duration
	{
		get
		{
			return this.dimTotalTime;
		}
	}
	
	public override void Simulate(float elapsedSeconds)
	{
		// The step ignores elapsedSeconds and is 1/dimTotalTime per call, which is 0.03125 with
		// the default of 32.
		this.counter.Value -= 1f / this.dimTotalTime;
	}
	
	public virtual void Activate(SwitchStates switchStates, uint depth)
	{

	}
	
	public override void OnSwitchChanged(SwitchStates switchStates, float swTotalTime, uint depth)
	{
		// The duration is stored before Activate so that overrides reading Duration see the new
		// value.
		this.dimTotalTime = swTotalTime;
		this.Activate(switchStates, depth);
	}
	
	public override bool IsSolid
	{
		get
		{
			return false;
		}
	}
	
	public override bool IsInteractive
	{
		get
		{
			return false;
		}
	}
	public override void HandleEvent(RatController s, IMotionTracker tracker)
	{
		
	}

	public static readonly Rgb PrimaryTint = new Rgb(1, 0.75f, 1);
	public static readonly Rgb SecondaryTint = new Rgb(0.5f, 0.5f, 1);
	public static readonly Rgb AccentTint = new Rgb(1, 0.25f, 0.5f);
}
