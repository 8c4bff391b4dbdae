/// <summary>
/// Value type grouping four float edge distances: left, top, right and bottom.
/// </summary>
internal struct Margins {
    public float Left;
    public float Top;
    public float Right;
    public float Bottom;
    public Margins(float left, float top, float right, float bottom) {
        this.Left = left;
        this.Top = top;
        this.Right = right;
        this.Bottom = bottom;
    }
}
