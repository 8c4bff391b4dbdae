/// <summary>
/// A rat state that, on each update, steers the rat toward 0 and then advances it by the elapsed
/// time, and that draws only the rat's body. It answers false or 0 to every query, so a rat in this
/// state takes no input, cannot pause and shows no results. Instance lazily creates one shared
/// object, though the public constructor allows others.
/// </summary>
internal class NoOpState : RatState
{
    private static NoOpState instance = null;

    public static NoOpState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NoOpState();
            }
            return instance;
        }
    }

    public NoOpState()
        : base()
    { }

    public override void Update(RatController rat, float elapsed, bool active)
    {
        rat.SteerTowards(0f);
        rat.Tick(elapsed);
    }

    public override void Draw(RatController rat, IRenderContext context, IMeshWriter writer)
    {
        rat.DrawBody(writer);
    }

    public override bool AllowsInput(RatController rat)
    {
        return false;
    }

    public override bool IsInteractive
    {
        get { return false; }
    }

    public override bool AllowsPause(RatController rat)
    {
        return false;
    }

    public override bool ShowsResults(RatController rat)
    {
        return false;
    }

    public override int Mode(RatController rat)
    {
        return 0;
    }
}
