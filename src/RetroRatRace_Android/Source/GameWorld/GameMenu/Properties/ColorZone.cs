/*
 * A coloured, partly transparent line that is drawn but not collided with, since IsSolid and
 * BlocksParticles are false. It adds a colour and an alpha percentage to Segment, saved under the
 * color and alphapercentage keys after the base endpoints. Each edit snapshots the old state and
 * reports it to the level the same way the base span setters do.
 */
using System;

class ColorZone : Segment
{
    #region Properties

    private SimpleEngineDotNet.Colors mColour;
    private float mAlphaPercentage;

    protected const string ColorKey = "color";
    protected const string AlphaPercentageKey = "alphapercentage";

    [Editor(167u)]
    public SimpleEngineDotNet.Colors Color
    {
        get { return mColour; }
        set
        { if (mColour != value)
            {
                ColorZone lCurrent = (ColorZone)Snapshot();
                mColour = value;
                CheckValues();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    [Editor(168u)]
    public float AlphaPercentage
    {
        get { return mAlphaPercentage; }
        // Checked before the equality test, so a rejected value leaves the old one in place and
        // reports no change.
        set
        { if (value <= 0f) { throw new EntityDefinitionException("A Menu Line's alpha percentage cannot be less than or equal to zero."); }
          if (mAlphaPercentage != value)
            {
                ColorZone lCurrent = (ColorZone)Snapshot();
                mAlphaPercentage = value;
                CheckValues();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    #endregion

    #region Ctors

    public ColorZone(Level pWorld, float pX1, float pY1, float pX2, float pY2, SimpleEngineDotNet.Colors pColour, float pAlphaPercentage) : base(pWorld, pX1, pY1, pX2, pY2)
    {
        mColour = pColour;
        mAlphaPercentage = pAlphaPercentage;
        CheckValues();
    }

    /// <summary>
    /// The base constructor reads and checks the endpoints first; Enum.Parse throws if the stored
    /// colour name is not a member, and alpha defaults to 50.
    /// </summary>
    public ColorZone(Level pWorld, ISettingsReader pReader) : base(pWorld, pReader)
    {
        mColour = (SimpleEngineDotNet.Colors) Enum.Parse(typeof(SimpleEngineDotNet.Colors), pReader.ReadString(ColorKey, StringTable.Get(11787)));
        mAlphaPercentage = pReader.ReadFloat(AlphaPercentageKey, 50f);
        CheckValues();
    }

    #endregion

    #region Write

    public override void SaveState(ISettingsWriter pWriter)
    {
        base.SaveState(pWriter);
        pWriter.WriteString(ColorKey, Color.ToString());
        pWriter.WriteFloat(AlphaPercentageKey, mAlphaPercentage);
    }

    #endregion

    /// <summary>
    /// Separate from Segment's private CheckValues, which still guards the endpoints; this one
    /// guards only alpha.
    /// </summary>
    private void CheckValues()
    {
        if (mAlphaPercentage <= 0f) { throw new EntityDefinitionException("A Menu Line's alpha percentage cannot be less than or equal to zero."); }
    }

    public override GameEntity CopyAt(Vector pOffset)
    {
        return new ColorZone(World, Start.X + pOffset.X, Start.Y + pOffset.Y, End.X + pOffset.X, End.Y + pOffset.Y, mColour, mAlphaPercentage);
    }

    public override string Description
    {
        get { return "MenuLine"; }
    }

    public override void Render(IRenderContext pContext, IMeshWriter pWriter, bool pSelected)
    {
        // The percentage becomes alpha by dividing by 100, so 50 gives 0.5; no glow is drawn for
        // this line.
        pContext.DrawSprite(pWriter, 7u, Start.X, Start.Y, End.X, End.Y, FixedValues.Setting17, new Rgba(mColour, mAlphaPercentage / 100f));
    }

    public override bool IsSolid
    {
        get { return false; }
    }

    public override bool BlocksParticles
    {
        get { return false; }
    }
}
