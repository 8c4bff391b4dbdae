/*
 * Draws a non-solid, non-interactive rectangle as a vertical color band between two heights,
 * fading from a bottom alpha to a top alpha. Both constructors fill the fields and then run
 * testPropSize, so a non-positive size or alpha fails when the band is created. Each editor setter
 * takes a snapshot before changing its field, checks the values again, and passes the entity and
 * the snapshot to World.OnPropertyChanged. SaveState writes the same keys that the reading
 * constructor reads, so a save and reload brings back every field.
 */
using System;

class ColorBand : SizedEntity
{
	float _bottomZ;
	float _heightZ;
	SimpleEngineDotNet.Colors _color;
	float _bottomAlphaPercent;
	float _topAlphaPercent;

	protected const string BottomZKey = "bottomZ";
	protected const string HeightZKey = "heightZ";
	protected const string ColorKey = "color";
	protected const string BottomAlphaPercentKey = "alphapercentagebottom";
	protected const string TopAlphaPercentKey = "alphapercentagetop";

	public ColorBand(Level map, float x, float y, float width, float height, float bottomZ, float heightZ, SimpleEngineDotNet.Colors color, float bottomAlphaPercent, float topAlphaPercent)
		: base(map, x, y, width, height)
	{
		//
		// fields
		//
		_bottomZ = bottomZ;
		_heightZ = heightZ;
		_color = color;
		_bottomAlphaPercent = bottomAlphaPercent;
		_topAlphaPercent = topAlphaPercent;
		//
		// extra checks
		//
		testPropSize();
	}

	public ColorBand(Level map, ISettingsReader node)
		: base(map, node)
	{
		//
		// fields
		//
		_bottomZ = node.ReadFloat(BottomZKey, 0);
		_heightZ = node.ReadFloat(HeightZKey, 10);
		// Color is stored by its enum name and defaults to "White"; an unknown name in the file
		// makes Enum.Parse throw.
		_color = (SimpleEngineDotNet.Colors)Enum.Parse(typeof(SimpleEngineDotNet.Colors), node.ReadString(ColorKey, "White"));
		// When the alpha keys are missing they default to 15 and 50 percent, and both are
		// positive, so testPropSize passes on a bare node.
		_bottomAlphaPercent = node.ReadFloat(BottomAlphaPercentKey, 15);
		_topAlphaPercent = node.ReadFloat(TopAlphaPercentKey, 50);
		//
		// extra checks
		//
		testPropSize();
	}

	public override void SaveState(ISettingsWriter node)
	{
		base.SaveState(node);
		node.WriteFloat(BottomZKey, _bottomZ);
		node.WriteFloat(HeightZKey, _heightZ);
		// This writes the enum name, which is the form Enum.Parse in the reading constructor
		// expects.
		node.WriteString(ColorKey, Color.ToString());
		node.WriteFloat(BottomAlphaPercentKey, _bottomAlphaPercent);
		node.WriteFloat(TopAlphaPercentKey, _topAlphaPercent);
	}

	[Editor(171u)]
	public float BottomZ
	{
		get
		{
			return _bottomZ;
		}
		set
		{
			if (_bottomZ != value)
			{
				// The snapshot must be taken before the assignment so that it still holds the old
				// value.
				ColorBand holder = (ColorBand)Snapshot();

				_bottomZ = value;
				testPropSize();

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(172u)]
	public float HeightZ
	{
		get
		{
			return _heightZ;
		}
		set
		{
			if (_heightZ != value)
			{
				ColorBand holder = (ColorBand)Snapshot();

				_heightZ = value;
				testPropSize();

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(167u)]
	public SimpleEngineDotNet.Colors Color
	{
		get
		{
			return _color;
		}
		set
		{
			if (_color != value)
			{
				ColorBand holder = (ColorBand)Snapshot();

				_color = value;
				testPropSize();

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(169u)]
	public float BottomAlphaPercent
	{
		get
		{
			return _bottomAlphaPercent;
		}
		set
		{
			// A non-positive value throws before any snapshot or change, so a failed assignment
			// leaves the entity as it was.
			if (value <= 0)
			{
				throw new EntityDefinitionException("bottomZ/alpha bad!");
			}
			if (_bottomAlphaPercent != value)
			{
				ColorBand holder = (ColorBand)Snapshot();

				_bottomAlphaPercent = value;
				testPropSize();

				World.OnPropertyChanged(this, holder);
			}
		}
	}

	[Editor(170u)]
	public float TopAlphaPercent
	{
		get
		{
			return _topAlphaPercent;
		}
		set
		{
			if (value <= 0)
			{
				throw new EntityDefinitionException("heightZ/alpha bad!");
			}
			if (_topAlphaPercent != value)
			{
				ColorBand holder = (ColorBand)Snapshot();

				_topAlphaPercent = value;
				testPropSize();

				World.OnPropertyChanged(this, holder);
			}
		}
	}
	//
	// I will trap these (check inside constructors).
	//
	void testPropSize()
	{
		// Width and Height come from the base entity; a zero or negative size throws here, which
		// also covers a size changed after creation.
		if (Width <= 0 || Height <= 0)
		{
			throw new EntityDefinitionException("Wrong _width/_height");
		}
		//
		if (_bottomAlphaPercent <= 0)
		{
			throw new EntityDefinitionException("bottomZ/alpha bad!");
		}
		//
		if (_topAlphaPercent <= 0)
		{
			throw new EntityDefinitionException("heightZ/alpha bad!");
		}
	}

	public override GameEntity CopyAt(Vector position)
	{
		return new ColorBand(World, PositionX + position.X, PositionY + position.Y, Width, Height, _bottomZ, _heightZ, _color, _bottomAlphaPercent, _topAlphaPercent);
	}

	public override string Description
	{
		get { return "SimpleText"; }
	}

	public override void Simulate(float gameTimeElapsed)
	{
	}

	public override void Render(IRenderContext drawer, IMeshWriter mesh, bool editing)
	{
		// Percentages become fractions here, so the defaults 15 and 50 give 0.15 at the bottom and
		// 0.5 at the top. The band covers PositionX to PositionX+Width and PositionY to
		// PositionY+Height.
		drawer.DrawBanner(mesh, PositionX, PositionY, PositionX + Width, PositionY + Height, _bottomZ, _heightZ, new Rgba(_color, _bottomAlphaPercent / 100), new Rgba(_color, _topAlphaPercent / 100));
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
