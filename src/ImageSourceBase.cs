/// <summary>
/// Abstract GameRenderer subclass with only a protected constructor and no members of its own.
/// </summary>
internal abstract class ImageSourceBase : GameRenderer {
    protected ImageSourceBase() {
    }
}
