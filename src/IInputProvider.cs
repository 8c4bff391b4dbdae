/// <summary>
/// The app's read-only resources (Android assets)
/// </summary>
internal interface IInputProvider : IFileSystem
{
    /// <summary>
    /// path is looked up together with the given extensions.
    /// </summary>
    System.IO.Stream OpenResource(string path, string[] extensions);
}
