/*
 * A rectangular menu button that starts a level when the rat touches it. At construction and
 * whenever a map name changes it asks the game session whether the destination and results maps
 * are unlocked, and it asks the progress store whether the unlocking map has earned any medal;
 * with none the node is locked. A locked node is drawn at half alpha, is not solid so rat events
 * skip it, and is not reset. Unlocked nodes animate a fan of rotated rectangles, and the overlay
 * reports any unavailable map above the node.
 */
using System;
using System.Text;
using RetroRatRace.GameWorld.Entities.PreResultsReward;

class LevelNode : SizedEntity
{
    private Level.LevelId mLevelId;
    private string mLevelName;
    private string mLevelNameExt;
    private string mUnlockedByMapName;
    private PreResultsEffects mPreResultsEffect;
    private bool mLevelExists;
    private bool mLevelExtExists;
    private bool mIsLocked;
    /// <summary>
    /// Advances 0.5 per Render call and wraps at cBlinkMax, shifting the angles of the fan.
    /// </summary>
    private float mAngleCounter;

    internal const float cBlinkMax = 10f;
    internal const int HalfSegmentCount = 8;
    internal const int SegmentCount = 12;

    protected const string DestinationMapNameKey = "destinationmapname";
    protected const string ResultsMapNameKey = "resultsmapname";
    protected const string PreResultsEffectKey = "preresultseffect";
    protected const string UnlockedByMapNameKey = "unlockedbymapname";

    #region Ctors

    public LevelNode(Level pWorld, float pX1, float pY1, float pWidth, float pHeight, Level.LevelId pLevelId, string pLevelName, string pLevelNameExt, string pUnlockedByMapName) : base(pWorld, pX1, pY1, pWidth, pHeight)
    {
        mLevelId = pLevelId;
        // Names are trimmed here, while the property setters store values as given.
        mLevelName = pLevelName.Trim();
        mLevelNameExt = pLevelNameExt.Trim();
        mUnlockedByMapName = pUnlockedByMapName.Trim();
        mPreResultsEffect = PreResultsEffects.None;

        CheckLevelExists();
        CheckMedalRequirements();

        CheckValues();
    }

    public LevelNode(Level pWorld, ISettingsReader pReader, Level.LevelId pLevelId) : base(pWorld, pReader)
    {
        mLevelId = pLevelId;
        // Missing keys default to an empty string, and an empty results name counts as available.
        mLevelName = pReader.ReadString(DestinationMapNameKey, "").Trim();
        mLevelNameExt = pReader.ReadString(ResultsMapNameKey, "").Trim();
        mUnlockedByMapName = pReader.ReadString(UnlockedByMapNameKey, "").Trim();
        // Enum.Parse throws if the stored effect name is not a member.
        mPreResultsEffect = (PreResultsEffects) Enum.Parse(typeof(PreResultsEffects), pReader.ReadString(PreResultsEffectKey, StringTable.Get(11979)));

        CheckLevelExists();
        CheckMedalRequirements();

        CheckValues();
    }

    #endregion

    private void CheckLevelExists()
    {
        mLevelExists = GameSession.Instance.IsLevelUnlocked(mLevelId, mLevelName);

        // An empty results map name counts as available, so a node without one can still start its
        // level.
        if (mLevelNameExt == "")
        {
            mLevelExtExists = true;
        }
        else
        {
            mLevelExtExists = GameSession.Instance.IsLevelUnlocked(mLevelId, mLevelNameExt);
        }
    }

    private void CheckMedalRequirements()
    {
        // Locked only when the unlocking map has no medal; an empty unlocking name never locks.
        if (mUnlockedByMapName != "")
        { mIsLocked = ProgressStore.Instance.GetMedal(mLevelId, mUnlockedByMapName) == RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.None; }
        else
        {
            mIsLocked = false;
        }
    }

    #region Write

    public override void SaveState(ISettingsWriter pWriter)
    {
        base.SaveState(pWriter);
        pWriter.WriteString(DestinationMapNameKey, mLevelName);
        pWriter.WriteString(ResultsMapNameKey, mLevelNameExt);
        pWriter.WriteString(UnlockedByMapNameKey, mUnlockedByMapName);
        pWriter.WriteString(PreResultsEffectKey, mPreResultsEffect.ToString());
    }

    #endregion

    #region Properties

    [Editor(148u, MaxLength = 20u, Format = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 <>")]
    public string DestinationMapName
    {
        get { return mLevelName; }
        set
        {
            // An equal value recomputes and reports nothing.
            if (mLevelName != value)
            {
                LevelNode lCurrent = (LevelNode)Snapshot();
                mLevelName = value;
                CheckLevelExists();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    [Editor(149u, MaxLength = 20u)]
    public string ResultsMapName
    {
        get { return mLevelNameExt; }
        set
        {
            if (mLevelNameExt != value)
            {
                LevelNode lCurrent = (LevelNode)Snapshot();
                mLevelNameExt = value;
                CheckLevelExists();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    [Editor(150u, MaxLength = 20u)]
    public string UnlockedByMapName
    {
        get { return mUnlockedByMapName; }
        set
        {
            if (mUnlockedByMapName != value)
            {
                LevelNode lCurrent = (LevelNode)Snapshot();
                mUnlockedByMapName = value;
                // Only the lock is recomputed here; the map availability flags are left as they
                // are.
                CheckMedalRequirements();
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    [Editor(175u)]
    public PreResultsEffects PreResultsEffect
    {
        get { return mPreResultsEffect; }
        set
        { if (mPreResultsEffect != value)
            {
                LevelNode lCurrent = (LevelNode)Snapshot();
                mPreResultsEffect = value;
                World.OnPropertyChanged(this, lCurrent);
            }
        }
    }

    #endregion

    private void CheckValues()
    {
        if (Width <= 0f || Height <= 0f) { throw new EntityDefinitionException("A Menu Button cannot have a width or length of less than or equal to zero."); }
    }

    /// <summary>
    /// Built through the constructor so the copy's availability and lock are recomputed; the effect
    /// is set afterwards because the constructor starts it at None.
    /// </summary>
    public override GameEntity CopyAt(Vector pOffset)
    {
        LevelNode lCopy = new LevelNode(World, PositionX + pOffset.X, PositionY + pOffset.Y, Width, Height, mLevelId, DestinationMapName, ResultsMapName, UnlockedByMapName);
        lCopy.mPreResultsEffect = mPreResultsEffect;
        return lCopy;
    }

    public override string Description
    {
        get { return "MenuButton"; }
    }

    public override void Simulate(float pElapsed)
    {
    }

    public override bool IsResettable
    {
        get { return true; }
    }

    public override void Reset()
    {
        // Locked nodes keep their state; unlocked ones propagate an Off switch.
        if (!mIsLocked)
        {
            PropagateSwitch(SwitchStates.Off, 32f, 0u);
        }
    }

    public override void Render(IRenderContext pContext, IMeshWriter pWriter, bool pSelected)
    {
        using (new ScopedTrace("Graphics", "MenuButton", ""))
        {
            // Change the alpa a little bit if the menu is grayed out
            float lDraw = 1f;
            if (mIsLocked) { lDraw = 0.5f; }

            pContext.DrawRect(pWriter, PositionX, PositionY, PositionX + Width, PositionY + Height, 0f, lDraw);

            if (!mIsLocked)
            {
                // Advances once per drawn frame, not by elapsed time.
                mAngleCounter += 0.5f;
                if (mAngleCounter >= cBlinkMax) { mAngleCounter = 0f; }

                float lMax = 80f;
                // Sixteen rectangles, i from -8 to 7, each at angle i * 10 + counter with alpha
                // 0.5 * (80 - |angle|) / 80. With the counter at 0, i = -8 gives angle -80 and
                // alpha 0, i = 0 gives 0.5, and i = 7 gives 70 and 0.0625.
                for (int i = -HalfSegmentCount; i < HalfSegmentCount; i++)
                {
                    float lAngle = (i * cBlinkMax) + mAngleCounter;
                    float lDrawAlpha = 0.5f * (lMax - Math.Abs(lAngle)) / lMax;
                    pContext.DrawRect(pWriter, PositionX, PositionY, PositionX + Width, PositionY + Height, lAngle, lDrawAlpha);
                }
            }
        }
    }

    public override void DrawOverlay(IRenderContext pContext, ISpriteBatch pBatch, bool pSelected)
    {
        // Starts 1000 left of the node's horizontal centre so the 2000-wide text box spans evenly
        // on both sides, then projects to screen space.
        float lX1 = PositionX + Width / 2f - 1000f;
        float lY = PositionY;
        pContext.Project(ref lX1, ref lY);

        if (!mLevelExists)
        {
            if (mLevelName.Trim() == "")
            {
                // An empty destination name shows message 152 in red.
                pBatch.DrawWrapped(2u, 5f, lX1, lY, 2000f, 10f, 152u, SpriteFlags.Right, Alignment.Left, new Rgba(255, 0, 0, 192), null);
            }
            else if (mLevelName.ToUpper() == "CITY" || mLevelName.ToUpper() == "SUBURBAN" || mLevelName.ToUpper() == "COUNTRY" || mLevelName.ToUpper() == "SCHOOL")
            {
                // Names matching one of the four listed ones, ignoring case, are shown as plain
                // white centred text instead of an error.
                pBatch.DrawWrappedText(2u, 5f, lX1, lY, 2000f, 10f, new StringBuilder(mLevelName), SpriteFlags.Center, Alignment.Left, new Rgba(255, 255, 255, 192), false, null);
            }
            else
            {
                // Any other unavailable name shows message 151 in red with the name 5 units below.
                pBatch.DrawWrapped(2u, 5f, lX1, lY, 2000f, 10f, 151u, SpriteFlags.Right, Alignment.Left, new Rgba(255, 0, 0, 192), null);
                pBatch.DrawWrappedText(2u, 5f, lX1, lY + 5f, 2000f, 10f, new StringBuilder(mLevelName), SpriteFlags.Right, Alignment.Left, new Rgba(255, 0, 0, 192), false, null);
            }
        }

        if (!mLevelExtExists)
        {
            // An unavailable results map shows message 153 10 units down and its name at 15, below
            // the destination lines.
            pBatch.DrawWrapped(2u, 5f, lX1, lY + 10f, 2000f, 10f, 153u, SpriteFlags.Right, Alignment.Left, new Rgba(255, 0, 0, 192), null);
            pBatch.DrawWrappedText(2u, 5f, lX1, lY + 15f, 2000f, 10f, new StringBuilder(mLevelNameExt), SpriteFlags.Right, Alignment.Left, new Rgba(255, 0, 0, 192), false, null);
        }
    }

    public override bool IsSolid
    {
        // A locked node is not solid, so the collection's HandleInteraction never calls
        // HandleEvent on it.
        get { return !mIsLocked; }
    }

    public override bool IsInteractive
    {
        get { return false; }
    }

    public override void HandleEvent(RatController pRat, IMotionTracker pTracker)
    {
        // Starts only when the rat's circle overlaps the node and both maps are available.
        if (IntersectsCircle(pRat.Position, RatController.ImpulseStrength) && mLevelExists && mLevelExtExists)
        {
            pRat.Begin(this, mLevelId, mLevelName, mLevelNameExt, mPreResultsEffect);
        }
    }
}
