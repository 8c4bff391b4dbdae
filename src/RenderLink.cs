/// <summary>
/// Settings of this build (a phone with touch screen, no cursor, ad banner) and the console the log is echoed to (Services.Debugger, GameEngine.Settings)
/// </summary>
internal class RenderLink : IDebugConsole
{
    private static RenderLink instance;

    private Android.App.Activity activity;

    private bool attached;

    public static RenderLink Instance
    {
        get
        {
            // Created on first read and then shared by every caller.
            if (instance == null)
            {
                instance = new RenderLink();
            }

            return instance;
        }
    }

    public Android.App.Activity Activity
    {
        get { return activity; }
        set { activity = value; }
    }

    /// <summary>
    /// Echo the log on the console (standard output)
    /// </summary>
    public bool Attach()
    {
        // Always reports success.
        attached = true;
        return attached;
    }

    public void Detach()
    {
        attached = false;
    }

    public string PackageName
    {
        // Throws NullReferenceException if read before Activity has been set.
        get { return activity.PackageName; }
    }

    private static System.Reflection.AssemblyName GameAssemblyName
    {
        get { return typeof(RenderLink).Assembly.GetName(); }
    }

    public int VersionMajor
    {
        // Major part of this assembly's version.
        get { return GameAssemblyName.Version.Major; }
    }

    public int VersionMinor
    {
        get { return GameAssemblyName.Version.Minor; }
    }

    public string AssemblyDetails
    {
        get { return typeof(RenderLink).Assembly.FullName; }
    }

    /// <summary>
    /// Ad test devices besides the emulator
    /// </summary>
    public string[] TestDeviceIds
    {
        // A new empty array on every read, so callers never get null.
        get { return new string[0]; }
    }

    public bool ShowCursor
    {
        get { return false; }
    }

    public bool SfxEnabled
    {
        get { return true; }
    }

    public bool AutoRun
    {
        get { return false; }
    }

    public bool AlternateLayout
    {
        get { return false; }
    }

    public bool ShowExtraOptions
    {
        get { return true; }
    }

    public bool HasExitButton
    {
        get { return true; }
    }

    public bool UseTopToolbar
    {
        get { return false; }
    }

    public bool IsLargeScreen
    {
        get { return false; }
    }

    public bool TouchControls
    {
        get { return true; }
    }

    /// <summary>
    /// Suggested online name: the name of the loaded profile
    /// </summary>
    public string SuggestedName
    {
        get { return GameEngine.Instance.Profiles.ProfileName; }
    }

    /// <summary>
    /// The assembly details, one item a line: at most count lines of at most first characters
    /// </summary>
    public string[] GetTextLines(uint first, uint count)
    {
        System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();

        foreach (string item in AssemblyDetails.Split(','))
        {
            // Checked before adding, so the result never exceeds count items, and a count of 0
            // yields an empty array.
            if (lines.Count >= count)
            {
                break;
            }

            string line = item.Trim();
            // The cast cannot overflow, since it runs only when first is below the line length.
            // With first 4, " Culture=neutral" trims to "Culture=neutral" and is cut to "Cult".
            lines.Add(line.Length > first ? line.Substring(0, (int)first) : line);
        }

        return lines.ToArray();
    }

    /// <summary>
    /// Opens the game's web page
    /// </summary>
    public void ShowHelp()
    {
        Services.Network.OpenUrl("http://blog.samplegames.example/");
    }
}
