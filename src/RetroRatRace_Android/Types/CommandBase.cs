// A mesh edge between two point indices.
internal abstract class CommandBase
{
    public uint First;
    public uint Second;

    protected CommandBase(uint first, uint second)
    {
        First = first;
        Second = second;
    }

    /// <summary>
    /// Draw is given coordinates; First and Second are not read in this class.
    /// </summary>
    public abstract void Draw(IMeshWriter writer, float x0, float y0, float x1, float y1, float alpha);
}
