internal partial class NullPlatform : IDialogue
{
    /// <summary>
    /// Key of the online name in the loaded profile's progress store (the app-wide store when no profile is loaded)
    /// </summary>
    private const string OnlineNameKey = "OnlineName";

    public bool IsEnabled
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Release build: levels must pass their checks
    /// </summary>
    public bool DebugMode
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// No online service: the online name is kept locally, so "connected" means a name was chosen
    /// </summary>
    public bool IsConnected
    {
        get
        {
            // An empty stored name means not connected; this only becomes true after
            // TryCreateProfile writes a name.
            return GameEngine.Instance.Progress.ReadString(OnlineNameKey) != "";
        }
    }

    /// <summary>
    /// There is nothing to connect to, so this only logs.
    /// </summary>
    public void Connect()
    {
        Logger.Instance.LogWarning("No online service on this platform.");
    }

    /// <summary>
    /// More games: the web page, as there is no store on this platform
    /// </summary>
    public void ShowMore()
    {
        Services.Network.ShowMoreGames();
    }

    public string AllowedNameChars
    {
        get
        {
            return StringTable.Get(3035);
        }
    }

    public uint MaxNameLength
    {
        get
        {
            return 20u;
        }
    }

    /// <summary>
    /// Keeps name as the online name if it is valid
    /// </summary>
    public bool TryCreateProfile(string name)
    {
        // Length must be 1 to 20 characters; a 21-character name is rejected before any character
        // is checked.
        if (name.Length == 0 || name.Length > MaxNameLength)
        {
            return false;
        }

        foreach (char c in name)
        {
            // A single character outside the allowed string rejects the whole name, and nothing is
            // written.
            if (!AllowedNameChars.Contains(c))
            {
                return false;
            }
        }

        // This is reached only after every check has passed.
        GameEngine.Instance.Progress.Write(OnlineNameKey, name, true);
        return true;
    }
}
