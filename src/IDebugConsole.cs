/// <summary>
/// The build's settings and the console the log can be echoed to
/// </summary>
internal interface IDebugConsole : IAudioBank
{
    /// <summary>
    /// Returns true only when attached; Logger echoes to the console only then.
    /// </summary>
    bool Attach();
    void Detach();

    string PackageName { get; }
}
