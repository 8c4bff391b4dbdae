/// <summary>
/// Logging on console
/// </summary>
internal class Logger : ILogSink
{
    /// <summary>
    /// singelton instance
    /// </summary>
    private static Logger instance;
    
    /// <summary>
    /// Log stream to file
    /// </summary>
    private System.IO.StreamWriter writer;

    /// <summary>
    /// Is console logging active
    /// </summary>
    private bool consoleEnabled;

    /// <summary>
    /// Logging on console
    /// </summary>
    private Logger()
    {
        // AutoFlush pushes each write to the file as it happens, so nothing is lost if the app
        // ends without closing the writer.
        writer = Services.FileSystem.OpenWriter(StringTable.Get(3683));
        writer.AutoFlush = true;
    }

    /// <summary>
    /// Number of pieces kept in Buffer when it is split on '\n'.
    /// </summary>
    private const int MaxLines = 250;

    private System.Text.StringBuilder buffer = new System.Text.StringBuilder();

    /// <summary>
    ///  Singelton get method
    /// </summary>
    public static Logger Instance
    {
        get
        {
            // Created on first use, and the log file is opened at that point.
            if (instance == null)
            {
                instance = new Logger();
            }

            return instance;
        }
    }

    /// <summary>
    /// Is connected with console
    /// </summary>
    public bool EnableConsole()
    {
        // consoleEnabled becomes true only when Attach succeeds.
        if (Services.Debugger.Attach())
        {
            this.consoleEnabled = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Disconnenct
    /// </summary>
    public void DisableConsole()
    {
        Services.Debugger.Detach();
        this.consoleEnabled = false;
    }

    /// <summary>
    /// println without newline at the end
    /// </summary>
    public void Log(string text)
    {
        writer.Write(text);
        AppendToBuffer(text);

        if (consoleEnabled)
        {
            System.Console.Write(text);
        }
    }

    /// <summary>
    /// println with newline at the end
    /// </summary>
    public void LogWarning(string text)
    {
        writer.WriteLine(text);
        // The buffer gets the same separator that AppendToBuffer uses to rejoin lines after
        // trimming.
        AppendToBuffer(text + StringTable.Get(14472));

        if (consoleEnabled)
        {
            System.Console.WriteLine(text);
        }
    }

    /// <summary>
    /// println only newline at the end
    /// </summary>
    public void WriteBlankLine()
    {
        LogWarning("");
    }

    /// <summary>
    /// Log messages as single long string
    /// </summary>
    public System.Text.StringBuilder Buffer
    {
        get
        {
            return buffer;
        }
    }

    /// <summary>
    /// Log messages as single long string
    /// </summary>
    private void AppendToBuffer(string text)
    {
        buffer.Append(text);

        // The whole buffer is split on every append, but trimming keeps its size bounded.
        var lines = buffer.ToString().Split(new char[] { '\n' });

        // Keeps the newest MaxLines pieces. With 260 pieces, it keeps the pieces from index 10
        // onward. A trailing empty piece after the last '\n' counts as one of them.
        if (lines.Length > MaxLines)
        {
            buffer = new System.Text.StringBuilder(string.Join(StringTable.Get(14472), lines, lines.Length - MaxLines, MaxLines));
        }
    }
}
