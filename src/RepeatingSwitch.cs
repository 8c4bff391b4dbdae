/*
 * A solid push switch: when the rat's impulse circle touches it and it is not fully pressed,
 * HandleEvent plays an effect, sends the configured state, and sets the press animation and Timer
 * to 1. While the rat is away, Simulate lowers the press animation by 1/(ResetDelaySeconds*60) per
 * call, but only for a repeatable switch or one not fully down, so a non-repeatable switch stays
 * pressed after its first use. Activate lets incoming signals press or release it. Render draws a
 * base box, an inset face and a flash from these values.
 */
using System;

class RepeatingSwitch : SwitchablePart
{
	protected const string SwitchStateSentKey = "switchstatesent";
	protected const string IsRepeatableKey = "isrepeatable";
	protected const string ResetDelaySecondsKey = "resetdelayseconds";

	SwitchStates _switchState;
	YesNo _isRepeatable;
	float _resetTimeDelay;

	/// <summary>
	/// A value of 1 means fully pressed, and HandleEvent only fires while the value is below 1.
	/// </summary>
	BonusMeter _pressDownAnimation = new BonusMeter(0f);
	System.Text.StringBuilder _textBuilder = new System.Text.StringBuilder(6);

	public RepeatingSwitch(Level map, float x, float y, float width, float height, SwitchStates switchState, YesNo isRepeatable, float resetDelayTime)
		: base(map, x, y, width, height)
	{
		//
		// fields
		//
		_switchState = switchState;
		_isRepeatable = isRepeatable;
		_resetTimeDelay = resetDelayTime;
		//
		// extra checks
		//
		testPropSize();
	}

	public RepeatingSwitch(Level map, ISettingsReader node)
		: base(map, node)
	{
		//
		// fields
		//
		_switchState = (SwitchStates)Enum.Parse(typeof(SwitchStates), node.ReadString(SwitchStateSentKey, "On"));
		_isRepeatable = (YesNo)Enum.Parse(typeof(YesNo), node.ReadString(IsRepeatableKey, "No"));
		// The default of zero means the switch springs back at once.
		_resetTimeDelay = node.ReadFloat(ResetDelaySecondsKey, 0);
		//
		// extra checks
		//
		testPropSize();
	}

	public override string Description
	{
		get { return StringTable.Get(11642); }
	}

	public override void SaveState(ISettingsWriter node)
	{
		base.SaveState(node);
		node.WriteString(SwitchStateSentKey, SwitchState.ToString());
		node.WriteString(IsRepeatableKey, Repeatable.ToString());
		node.WriteFloat(ResetDelaySecondsKey, ResetDelaySeconds);
	}

	[Editor(174u)]
	public SwitchStates SwitchState
	{
		get
		{
			return _switchState;
		}
		set
		{
			if (_switchState != value)
			{
				RepeatingSwitch holder = (RepeatingSwitch)Snapshot();

				_switchState = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(155u)]
	public YesNo Repeatable
	{
		get
		{
			return _isRepeatable;
		}
		set
		{
			if (_isRepeatable != value)
			{
				RepeatingSwitch holder = (RepeatingSwitch)Snapshot();

				_isRepeatable = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	/// <summary>
	/// time is in seconds.
	/// </summary>
	[Editor(156u)]
	public float ResetDelaySeconds
	{
		get
		{
			return _resetTimeDelay;
		}
		set
		{
			// Negative delays are clamped to zero, and a zero delay makes Simulate and Activate
			// set the value straight to 0 instead of dividing by it.
			if (value < 0)
			{
				value = 0;
			}
			//
			if (_resetTimeDelay != value)
			{
				RepeatingSwitch holder = (RepeatingSwitch)Snapshot();

				_resetTimeDelay = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}
	//
	// I will trap these (check inside constructors).
	//
	void testPropSize()
	{
		if (Width <= 0 || Height <= 0)
		{
			throw new EntityDefinitionException("Wrong width/height");
		}
	}
	//
	// That pressing down animation.
	//
	public override void Simulate(float gameTimeElapsed)
	{
		base.Simulate(gameTimeElapsed);

		// The switch only springs back while the rat is outside the circle, so a rat resting on it
		// keeps it pressed and cannot trigger it again.
		if (!IntersectsCircle(GameSession.Instance.Rat.Position, RatController.ImpulseStrength))
		{
			// A non-repeatable switch at exactly 1 skips this step and stays locked down.
			if (_isRepeatable == YesNo.Yes || _pressDownAnimation.Value < 1)
			{
				if (_resetTimeDelay == 0)
				{
					_pressDownAnimation.Value = 0;
				}
				else
				{
					// With a delay of 0.5 the step is 1/30, so going from 1 down to 0 takes about
					// 30 calls.
					_pressDownAnimation.Value -= 1 / (_resetTimeDelay * 60);
				}
			}
		}
	}

	public override bool IsTriggerable
	{
		get { return true; }
	}

	public override bool IsResettable
	{
		get { return true; }
	}

	public override void Activate(SwitchStates switchState, uint depth)
	{
		// An On signal moves the press back by one reset step, or to 0 with no delay. Any other
		// state forces it fully pressed, which locks a non-repeatable switch.
		if (switchState == SwitchStates.On)
		{
			//
			// Pressing down animation.
			//
			if (_resetTimeDelay == 0)
			{
				_pressDownAnimation.Value = 0;
			}
			else
			{
				_pressDownAnimation.Value -= 1 / (_resetTimeDelay * 60);
			}
		}
		else
		{
			_pressDownAnimation.Value = 1;
		}
	}

	const float SwitchSpring = 0.15f;   // 15% of the object.
	const float SwitchSpringMAX = 5;   // upper limit of the spring.

	/// <summary>
	/// The inset on each side is 15 percent of that dimension, capped at 5, and then both are set
	/// to the smaller one so the inset is even. For a 20 by 100 switch this gives 3 and 15, then 3
	/// and 5 after the cap, and 3 for both.
	/// </summary>
	public static void ComputeInsetSize(float switchWidth, float switchHeight, out float horizontalSpring, out float verticalSpring)
	{
		//
		// calculates spring.
		//
		horizontalSpring = switchWidth * SwitchSpring;
		verticalSpring = switchHeight * SwitchSpring;
		//
		// maximum spring.
		//
		if (horizontalSpring > SwitchSpringMAX)
		{
			horizontalSpring = SwitchSpringMAX;
		}
		if (verticalSpring > SwitchSpringMAX)
		{
			verticalSpring = SwitchSpringMAX;
		}
		//
		// Welded to the minimum value.
		//
		if (verticalSpring < horizontalSpring)
		{
			horizontalSpring = verticalSpring;
		}
		else
		{
			verticalSpring = horizontalSpring;
		}
	}

	public override void Render(IRenderContext drawer, IMeshWriter mesh, bool editing)
	{
		float imageColorA = Timer.Lerp(0.5f, 1);
		//
		// The bottom base.
		//
		// For "pressing down" space.
		//
		float hSpring, vSpring;
		ComputeInsetSize(Width, Height, out hSpring, out vSpring);
		// The inset is interpolated between its computed size and 1.66 times that size by the
		// press animation, which changes the face size as the switch is pressed.
		vSpring = _pressDownAnimation.Lerp(vSpring, vSpring * 1.66f);
		hSpring = _pressDownAnimation.Lerp(hSpring, hSpring * 1.66f);

		drawer.DrawCornerBox(mesh,
					PositionX,
					PositionY,
					PositionX + Width,
					PositionY + Height,
					FixedValues.Setting27,
					FixedValues.Setting28,
					imageColorA,
					SwitchablePart.PrimaryTint,
					true);
		//
		// Press down brightness effect.
		//
		// uses different color.
		//
		var pressDownColor = SwitchablePart.SecondaryTint;
		if (_switchState == SwitchStates.On)
		{
			pressDownColor = SwitchablePart.AccentTint;
		}

		// The face alpha is scaled by a factor interpolated between 1.5 and 0.25 by the press
		// animation.
		imageColorA *= _pressDownAnimation.Lerp(1.5f, 0.25f);

		drawer.DrawCornerBox(mesh,
				PositionX + hSpring,
				PositionY + vSpring,
				PositionX + Width - hSpring,
				PositionY + Height - vSpring,
				FixedValues.Setting27,
				FixedValues.Setting28,
				imageColorA,
				pressDownColor,
				true);
		//
		// Bottom effect.
		//
		if (_pressDownAnimation.Value != 0)
		{
			// The flash layer is drawn only while the press animation is non-zero, with
			// Timer.Value as its alpha.
			float u = Timer.Lerp(FixedValues.Setting17, FixedValues.Setting19);
			float v = Timer.Lerp(FixedValues.Setting18, FixedValues.Setting20);

			drawer.DrawCornerBox(mesh,
					PositionX,
					PositionY,
					PositionX + Width,
					PositionY + Height,
					u,
					v,
					Timer.Value,
					pressDownColor,
					true);
		}
	}

	public override void DrawOverlay(IRenderContext drawer, ISpriteBatch batch, bool editing)
	{
		if (editing)
		{
			_textBuilder.Length = 0;
			// The editor label shows "Re" only on repeatable switches and is empty otherwise.
			if (_isRepeatable == YesNo.Yes)
			{
				_textBuilder.Append("Re");
			}
			//
			DrawText(drawer, batch, _textBuilder, new Rgba(255, 192, 255, 192));
		}
	}

	public override bool IsSolid
	{
		get { return true; }
	}
	//
	// player logic.
	//
	public override void HandleEvent(RatController rat, IMotionTracker tracker)
	{
		if (_pressDownAnimation.Value < 1 && IntersectsCircle(rat.Position, RatController.ImpulseStrength))
		{
			tracker.PlayEffect(1u, 4u, 35f, 1f);

			PropagateSwitch(_switchState, 32f, 0u);

			// Setting both values to 1 blocks a second trigger until Simulate has lowered the
			// press animation below 1 again.
			Timer.Value = 1;
			_pressDownAnimation.Value = 1;
		}
	}
	//
	// still child needs to specify how to return a new entity (as clone of itself).
	//
	public override GameEntity CopyAt(Vector position)
	{
		return new RepeatingSwitch(World, PositionX + position.X, PositionY + position.Y, Width, Height, _switchState, _isRepeatable, _resetTimeDelay);
	}
}
