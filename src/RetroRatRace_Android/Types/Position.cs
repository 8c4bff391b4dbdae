/// <summary>
/// Integer X and Y pair, and as a struct both values default to zero.
/// </summary>
internal struct Position
{
    public int X;
    public int Y;
}
