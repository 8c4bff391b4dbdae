/// <summary>
/// Reports unhandled exceptions to the log (Services.Sound)
/// </summary>
internal class SoundLink : ISoundProvider
{
    /// <summary>
    /// SoundLink: 9: Created on the first get; every later get returns that same object.
    /// </summary>
    private static SoundLink instance;

    public static SoundLink Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SoundLink();
            }

            return instance;
        }
    }

    public void ReportException(System.Exception exception)
    {
        // Logs the whole ToString text of the exception, which includes its type, message and
        // stack trace, as a warning.
        Logger.Instance.LogWarning(exception.ToString());
    }
}
