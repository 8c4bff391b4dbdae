/// <summary>
/// Where unhandled exceptions are reported
/// </summary>
internal interface ISoundProvider
{
    /// <summary>
    /// Called with each exception that no other code handled.
    /// </summary>
    void ReportException(System.Exception exception);
}
