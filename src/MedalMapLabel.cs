/*
 * Shows the medal recorded for a level and map name, fetched from ProgressStore. ReloadMedal
 * fetches the medal again and restarts both text animations; it runs in both constructors and
 * whenever MapName changes. Simulate advances the animations, Render draws a faint empty medal
 * with the earned one animated on top, and Reset sends an Off signal when any medal exists.
 */
using System;
using RetroRatRace.GameWorld.Entities.ResultsIntermission;

class MedalMapLabel : SizedEntity
{
	Level.LevelId _levelId;
	string _mapName;
	// Previous run medal.
	Medal _medal;

	protected const string MapNameKey = "mapname";

	Accumulator _positionTextAnimation = new Accumulator(0f);
	Glimmer _alphaTextAnimation = new Glimmer();

	public MedalMapLabel(Level map, float x, float y, float width, float height, Level.LevelId levelId, string mapName)
		: base(map, x, y, width, height)
	{
		//
		// fields
		//
		_levelId = levelId;
		_mapName = mapName;
		//
		// extra
		//
		ReloadMedal();
		//
		// for providing an extra check.
		//
		testPropSize();
	}

	public MedalMapLabel(Level map, ISettingsReader node, Level.LevelId levelId)
		: base(map, node)
	{
		//
		// fields
		//
		_levelId = levelId;
		// A name loaded from file is trimmed, and a missing key gives an empty name.
		_mapName = node.ReadString(MapNameKey, "").Trim();
		//
		// extra
		//
		ReloadMedal();
		//
		// for providing an extra check.
		//
		testPropSize();
	}
	//
	// load that data.
	//
	public void ReloadMedal()
	{
		//
		// load that information about that level !
		//
		_medal = ProgressStore.Instance.GetMedal(_levelId, _mapName);

		// Each reload restarts the animations from angle 0 and phase 0.5, so a newly fetched medal
		// always starts its motion from the same point.
		_positionTextAnimation.Angle = 0;
		_alphaTextAnimation.Phase = 0.5f;
	}

	public override void SaveState(ISettingsWriter node)
	{
		base.SaveState(node);
		// Only the map name is saved; the level id comes in as a constructor argument and not from
		// the node.
		node.WriteString(MapNameKey, _mapName);
	}

	/// <summary>
	/// The attribute limits editor input to 20 characters from the listed set.
	/// </summary>
	[Editor(162u, MaxLength = 20u, Format = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 <>")]
	public string MapName
	{
		get
		{
			return _mapName;
		}
		set
		{
			if (_mapName != value)
			{
				MedalMapLabel holder = (MedalMapLabel)Snapshot();

				_mapName = value;
				// The medal is fetched again for the new name before listeners are told of the
				// change.
				ReloadMedal();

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

	public override GameEntity CopyAt(Vector position)
	{
		return new MedalMapLabel(World, PositionX + position.X, PositionY + position.Y, Width, Height,
			_levelId, _mapName);
	}

	public override string Description
	{
		get { return "VisibleLevelCounter"; }
	}

	public override void Simulate(float gameTimeElapsed)
	{
		// Each call adds 4 to the angle and 0.022222223 to the phase, so the phase gains 1 every
		// 45 calls.
		_positionTextAnimation.Angle += 4;
		_alphaTextAnimation.Phase += 0.022222223f;
	}

	public override bool IsResettable
	{
		get { return true; }
	}

	public override void Reset()
	{
		// Reset only sends a signal when a medal was earned; with Medal.None, linked parts are
		// left alone.
		if (_medal != Medal.None)
		{
			//
			// the levelmedal is already completed
			// it means that we will display that animation of finished level.
			//
			PropagateSwitch(SwitchStates.Off, 32f, 0u);   // virtual-click.
		}
	}

	public override void Render(IRenderContext drawer, IMeshWriter mesh, bool editing)
	{
		// The base layer is always drawn with Medal.None at alpha 0.2, whether or not a medal
		// exists.
		drawer.DrawMedal(mesh,
						PositionX,
						PositionY,
						Width,
						Height,
						0,
						0,
						0.2f,
						Medal.None,
						true);
		//
		// Also draws level medal
		//
		if (_medal != Medal.None)
		{
			//
			// animating that text back and forth.
			//
			drawer.DrawMedal(mesh,
							PositionX,
							PositionY,
							Width,
							Height,
							-10,
							_positionTextAnimation.Angle,
							_alphaTextAnimation.Oscillate(0.15f, 0.65f),
							_medal,
							true);
		}

		// In the editor only, a translucent cyan box (0,255,255,128) is drawn over the label's
		// bounds.
		if (editing)
		{
			//
			// Mouse grabbability.
			//
			drawer.DrawSpriteAlpha(mesh,
							7,
							PositionX,
							PositionY,
							Width,
							Height,
							FixedValues.Setting17,
							new Rgba(0, 255, 255, 128));
		}
	}

	public override bool IsSolid
	{
		get { return false; }
	}

	public override bool IsInteractive
	{
		get { return false; }
	}

	public override void HandleEvent(RatController rat, IMotionTracker tracker)
	{
	}
}
