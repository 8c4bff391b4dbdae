/*
 * A line segment that is solid and interactive only while its own state is On. It bounces the rat
 * at its endpoints with a set velocity loss and sends a configured state each time it is hit.
 * Incoming signals set its state through OnSwitchChanged. Simulate fades a draw alpha toward that
 * state, lowers the inherited glow and advances a shimmer. Render tints and fades the segment by
 * the velocity loss, and draws endpoint glows while glow is non-zero.
 */
using System;

class VelocityLossSwitch : Segment
{
	protected const string VelocityLossDecimalKey = "velocitylossdecimal";
	protected const string SwitchStateKey = "switchstate";
	protected const string SwitchStateSentKey = "switchstatesent";

	float _velocityLoss;
	SwitchStates _sentSwitchState;
	/// <summary>
	/// This starts at 0, so a switch loaded as On fades in over 10 Simulate calls.
	/// </summary>
	float _alphaTransition;
	/// <summary>
	/// Both constructors overwrite this initializer.
	/// </summary>
	SwitchStates _switchState = SwitchStates.On;

	Glimmer _shimmer = new Glimmer();

	public VelocityLossSwitch(Level map, float x1, float y1, float x2, float y2, float velocityLoss, SwitchStates switchState, SwitchStates sentSwitchState)
		: base(map, x1, y1, x2, y2)
	{
		//
		// fields
		//
		_velocityLoss = velocityLoss;
		_switchState = switchState;
		_sentSwitchState = sentSwitchState;
	}

	public VelocityLossSwitch(Level map, ISettingsReader node)
		: base(map, node)
	{
		//
		// fields
		//
		_velocityLoss = node.ReadFloat(VelocityLossDecimalKey, 0);
		// The segment's own state and the state it sends have separate keys, defaulting to On and
		// Off.
		_switchState = (SwitchStates)Enum.Parse(typeof(SwitchStates), node.ReadString(SwitchStateKey, "On"));
		_sentSwitchState = (SwitchStates)Enum.Parse(typeof(SwitchStates), node.ReadString(SwitchStateSentKey, "Off"));
	}

	public override void SaveState(ISettingsWriter node)
	{
		base.SaveState(node);
		node.WriteFloat(VelocityLossDecimalKey, _velocityLoss);
		node.WriteString(SwitchStateKey, SwitchState.ToString());
		node.WriteString(SwitchStateSentKey, SentSwitchState.ToString());
	}

	/// <summary>
	/// 0...0.9
	/// </summary>
	[Editor(147u)]
	public float VelocityLossDecimal
	{
		get
		{
			return _velocityLoss;
		}
		set
		{
			// The range check only runs when the value changes, so assigning the current value
			// returns early; the constructors store whatever value they receive.
			if (_velocityLoss != value)
			{
				//
				// Value must be between 0...0.9
				//
				if (value < 0 || value > 0.9f)
				{
					throw new EntityDefinitionException("value must be between 0...0.9");
				}
				//
				VelocityLossSwitch holder = (VelocityLossSwitch)Snapshot();
				_velocityLoss = value;
				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(173u)]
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
				VelocityLossSwitch holder = (VelocityLossSwitch)Snapshot();

				_switchState = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(174u)]
	public SwitchStates SentSwitchState
	{
		get
		{
			return _sentSwitchState;
		}
		set
		{
			if (_sentSwitchState != value)
			{
				VelocityLossSwitch holder = (VelocityLossSwitch)Snapshot();

				_sentSwitchState = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	public override GameEntity CopyAt(Vector position)
	{
		// The offset is added to both endpoints, so the copy keeps the original length and
		// direction.
		return new VelocityLossSwitch(World, Start.X + position.X, Start.Y + position.Y, End.X + position.X, End.Y + position.Y, _velocityLoss, _switchState, _sentSwitchState);
	}

	public override string Description
	{
		get { return "Valve"; }
	}

	public override uint Category
	{
		get { return 4; }
	}

	/// <summary>
	/// The width is a fixed setting and does not come from the segment's geometry.
	/// </summary>
	public override float Width
	{
		get { return FixedValues.Setting16; }
	}

	public override void Simulate(float gameTimeElapsed)
	{
		// Glow drops by 0.03 per call, so a full glow of 1 takes about 34 calls to fade.
		glow.Value -= 0.03f;
		_shimmer.Phase += 0.015f;
		//
		// it's fading if I'm off.
		//
		if (_switchState == SwitchStates.On)
		{
			// The alpha moves in steps of 0.1 and is clamped to the range 0 to 1, so a full fade
			// takes 10 calls.
			_alphaTransition += 0.1f;
			//
			if (_alphaTransition > 1)
			{
				_alphaTransition = 1;
			}
		}
		else
		{
			_alphaTransition -= 0.1f;
			//
			if (_alphaTransition < 0)
			{
				_alphaTransition = 0;
			}
		}
	}

	public override bool IsTriggerable
	{
		get { return true; }
	}

	/// <summary>
	/// This only stores the state; IsSolid and IsInteractive follow it at once, while the visible
	/// fade catches up over later Simulate calls.
	/// </summary>
	public override void OnSwitchChanged(SwitchStates switchState, float duration, uint depth)
	{
		//
		// Turning me on/off.
		//
		_switchState = switchState;
	}

	public override bool IsResettable
	{
		get { return true; }
	}

	public override void Render(IRenderContext drawer, IMeshWriter mesh, bool editing)
	{
		float bottomAlpha = _alphaTransition;

		// The editor ignores the fade and draws On as fully opaque and Off at 0.35.
		if (editing)
		{
			if (_switchState == SwitchStates.On)
			{
				bottomAlpha = 1;
			}
			else
			{
				bottomAlpha = 0.35f;
			}
		}

		var clampedAlpha = glow.Lerp(_shimmer.Oscillate(FixedValues.Setting12, FixedValues.Setting13), _shimmer.Oscillate(FixedValues.Setting14, FixedValues.Setting15));
		// With a loss of 0.9 the alpha is scaled by 0.325 and the red and green channels fall to
		// 0.55; a loss of 0 leaves both at full.
		clampedAlpha *= 1 - (_velocityLoss * 0.75f);   // reduce alpha up to 75%.

		float bottomColorValue = 1 - (_velocityLoss * 0.5f);  // reduce color up to 50% darker.

		drawer.DrawSprite(mesh,
							5,
							Start.X,
							Start.Y,
							End.X,
							End.Y,
							clampedAlpha,
							new Rgba(bottomColorValue, bottomColorValue, 1, glow.Lerp(0.75f * bottomAlpha, 1 * bottomAlpha))
							);

		if (glow.Value != 0)
		{
			//
			// drawing the glow for Start/End.
			//
			float blueColorValue = glow.Lerp(FixedValues.Setting17, FixedValues.Setting19);
			float valueYColorValue = glow.Lerp(FixedValues.Setting18, FixedValues.Setting20);

			Rgba valveBlueColor = new Rgba(bottomColorValue, bottomColorValue, 1, glow.Value);

			drawer.DrawSprite(mesh,
								8,
								Start.X,
								Start.Y,
								End.X,
								End.Y,
								blueColorValue,
								valveBlueColor);

			drawer.DrawIcon(mesh,
								6,
								Start.X,
								Start.Y,
								valueYColorValue,
								valveBlueColor);

			drawer.DrawIcon(mesh,
								6,
								End.X,
								End.Y,
								valueYColorValue,
								valveBlueColor);
		}
	}

	public override bool IsSolid
	{
		get { return _switchState == SwitchStates.On; }
	}

	public override bool IsInteractive
	{
		get { return _switchState == SwitchStates.On; }
	}

	public override void HandleEvent(RatController rat, IMotionTracker tracker)
	{
		Vector position;

		// On a hit, HitTestEndpoint returns the contact point that the collision uses.
		if (HitTestEndpoint(rat.Position, RatController.ImpulseStrength, out position))
		{
			glow.Value = 1;
			_shimmer.Phase = 0.5f;
			rat.Collide(position, tracker, true, _velocityLoss);
			// The configured state is sent on every call in which the endpoint test succeeds, not
			// just once per contact.
			PropagateSwitch(_sentSwitchState, 32f, 0u);
		}
	}

	public override bool BlocksParticles
	{
		get { return true; }
	}

	public override bool IsHazard
	{
		get { return true; }
	}

	public override void OnHit(bool hit)
	{
		if (hit)
		{
			// Each hit adds back the 0.03 that one Simulate call removes, so hits on every call
			// hold the glow level.
			glow.Value += 0.03f;
		}
	}
}
