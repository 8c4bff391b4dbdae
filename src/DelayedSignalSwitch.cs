/*
 * A switchable part that, while running, counts time whenever the player's rat is moving, and when
 * the count reaches the delay it stops itself and sends its configured switch state on. Activate
 * starts or stops the count on incoming signals, and Simulate advances it. Render shows progress
 * as counter divided by delay, plus a highlight driven by the inherited Timer, which Simulate sets
 * to 1 when the switch fires. In the editor, the overlay prints the delay and the counter.
 */
using System;

class DelayedSignalSwitch : SwitchablePart
{
	protected const string IsRunningKey = "isrunning";
	protected const string DelaySecondsKey = "delayseconds";
	protected const string SignalSwitchSentKey = "signalswitchsent";
	protected const string StartingDelaySecondsKey = "startingdelayseconds";

	YesNo _isRunning;
	float _delayToTrigger;
	SwitchStates _signalSwitchState;
	float _delayCounter;

	/// <summary>
	/// This buffer is shared across calls; DrawOverlay clears and refills it each time instead of
	/// making a new one.
	/// </summary>
	System.Text.StringBuilder _textBuilder = new System.Text.StringBuilder(6);

	public DelayedSignalSwitch(Level map, float x, float y, float width, float height, YesNo isRunning, float delayToTrigger, float delayCounter, SwitchStates signalSwitchState)
		: base(map, x, y, width, height)
	{
		//
		// fields
		//
		_isRunning = isRunning;
		_delayToTrigger = delayToTrigger;
		_delayCounter = delayCounter;
		_signalSwitchState = signalSwitchState;
		//
		// extra checks
		//
		testPropSize();
	}

	public DelayedSignalSwitch(Level map, ISettingsReader node)
		: base(map, node)
	{
		//
		// fields
		//
		_isRunning = (YesNo)Enum.Parse(typeof(YesNo), node.ReadString(IsRunningKey, "No"));
		_delayToTrigger = node.ReadFloat(DelaySecondsKey, 0);
		// The counter's starting value has its own key, so a level can begin part way through a
		// delay.
		_delayCounter = node.ReadFloat(StartingDelaySecondsKey, 0);
		_signalSwitchState = (SwitchStates)Enum.Parse(typeof(SwitchStates), node.ReadString(SignalSwitchSentKey, "On"));
		//
		// extra checks
		//
		testPropSize();
	}

	public override string Description
	{
		get { return StringTable.Get(11655); }
	}

	public override void SaveState(ISettingsWriter node)
	{
		base.SaveState(node);
		node.WriteString(IsRunningKey, IsRunning.ToString());
		node.WriteFloat(DelaySecondsKey, DelaySeconds);
		node.WriteFloat(StartingDelaySecondsKey, StartingDelaySeconds);
		node.WriteString(SignalSwitchSentKey, SignalSwitchState.ToString());
	}

	[Editor(158u)]
	public YesNo IsRunning
	{
		get
		{
			return _isRunning;
		}
		set
		{
			if (_isRunning != value)
			{
				DelayedSignalSwitch holder = (DelayedSignalSwitch)Snapshot();

				_isRunning = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(159u)]
	public float DelaySeconds
	{
		get
		{
			return _delayToTrigger;
		}
		set
		{
			// Negative delays are clamped to zero before the comparison, so setting -3 on a switch
			// already at 0 changes nothing and sends no notification.
			if (value < 0)
			{
				value = 0;
			}
			//
			if (_delayToTrigger != value)
			{
				DelayedSignalSwitch holder = (DelayedSignalSwitch)Snapshot();

				_delayToTrigger = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(160u)]
	public float StartingDelaySeconds
	{
		get
		{
			return _delayCounter;
		}
		set
		{
			if (value < 0)
			{
				value = 0;
			}
			//
			if (_delayCounter != value)
			{
				DelayedSignalSwitch holder = (DelayedSignalSwitch)Snapshot();

				_delayCounter = value;

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(174u)]
	public SwitchStates SignalSwitchState
	{
		get
		{
			return _signalSwitchState;
		}
		set
		{
			if (_signalSwitchState != value)
			{
				DelayedSignalSwitch holder = (DelayedSignalSwitch)Snapshot();

				_signalSwitchState = value;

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
	// counts up while the player is moving.
	//
	public override void Simulate(float gameTimeElapsed)
	{
		base.Simulate(gameTimeElapsed);

		// The count only advances while the switch is running and the rat has velocity; a
		// stationary rat pauses the count without resetting it.
		if (_isRunning == YesNo.Yes && GameSession.Instance.Rat.HasVelocity)
		{
			// The counter advances by a fixed 1/60 per call, whatever gameTimeElapsed is: with a
			// delay of 2 it fires after 120 calls in which the rat moves, and a delay of 0 fires
			// on the first such call.
			if ((_delayCounter += 1 / 60f) >= _delayToTrigger)
			{
				// Zeroing the counter and clearing the running flag makes the switch fire once per
				// activation; it needs another On signal to run again.
				_delayCounter = 0;
				_isRunning = YesNo.No;
				//
				// OFF/ON whatever.
				//
				Timer.Value = 1;   // full lightness.
				PropagateSwitch(_signalSwitchState, 32f, 0u);
			}
		}
	}

	public override void Activate(SwitchStates switchState, uint depth)
	{
		// Any state other than On stops the count but keeps the counter, so a later On carries on
		// from where it stopped.
		if (switchState == SwitchStates.On)
		{
			//
			// I'm toggling it.
			//
			_isRunning = YesNo.Yes;
		}
		else
		{
			//
			// If I'm turned off, I will turn off the "counter".
			//
			_isRunning = YesNo.No;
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

	public override void Render(IRenderContext drawer, IMeshWriter mesh, bool editing)
	{
		float imageColorA;
		// A running switch is drawn brighter, with its alpha interpolated from a floor of 0.85
		// instead of 0.5.
		if (_isRunning == YesNo.Yes)
		{
			imageColorA = Timer.Lerp(0.85f, 1);
		}
		else
		{
			imageColorA = Timer.Lerp(0.5f, 1);
		}
		//
		var pressDownColor = SwitchablePart.SecondaryTint;
		if (_signalSwitchState == SwitchStates.On)
		{
			pressDownColor = SwitchablePart.AccentTint;
		}
		//
		float percentageSignalled = 0;
		// A zero delay is drawn as no progress rather than divided by. With a delay of 4 and a
		// counter of 1, the progress passed on is 0.25.
		if (_delayToTrigger != 0)
		{
			percentageSignalled = _delayCounter / _delayToTrigger;
		}
		//
		drawer.DrawActorPair(mesh,
					PositionX,
					PositionY,
					PositionX + Width,
					PositionY + Height,
					FixedValues.Setting17,
					FixedValues.Setting18,
					imageColorA,
					SwitchablePart.PrimaryTint,
					pressDownColor,
					percentageSignalled,
					true);
		//
		// Press-down effect
		//
		// brightness up.
		//
		if (Timer.Value > 0)
		{
			// The highlight layer is drawn only while Timer is positive, at 65 percent of its
			// value.
			float u = Timer.Lerp(FixedValues.Setting17, FixedValues.Setting21);
			float v = Timer.Lerp(FixedValues.Setting18, FixedValues.Setting22);

			drawer.DrawActorPair(mesh,
					PositionX,
					PositionY,
					PositionX + Width,
					PositionY + Height,
					u,
					v,
					Timer.Value * 0.65f,
					pressDownColor,
					pressDownColor,
					percentageSignalled,
					true);
		}
	}

	public override void DrawOverlay(IRenderContext drawer, ISpriteBatch batch, bool editing)
	{
		if (editing)
		{
			//
			// drawing "delaySeconds" / "delayCounter".
			//
			_textBuilder.Length = 0;
			// With a delay of 2 and a counter of 0.5 the overlay reads "2 - 0.5".
			_textBuilder.Append(_delayToTrigger);
			_textBuilder.Append(" - ");
			_textBuilder.Append(_delayCounter);
			//
			DrawText(drawer, batch, _textBuilder, new Rgba(255, 192, 255, 192));
		}
	}
	//
	// still child needs to specify how to return a new entity (as clone of itself).
	//
	public override GameEntity CopyAt(Vector position)
	{
		// The copy keeps the current counter and running flag, so a copy made mid-count starts
		// mid-count.
		return new DelayedSignalSwitch(World, PositionX + position.X, PositionY + position.Y, Width, Height, _isRunning, _delayToTrigger, _delayCounter, _signalSwitchState);
	}
}
