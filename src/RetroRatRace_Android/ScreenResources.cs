/*
 * Keeps player profiles as folders under a profiles folder, each with its own settings and
 * progress files, and exposes the loaded one through a single ThemeSet. Until a profile is loaded,
 * and after Unload, both Settings and Progress point at the app-wide config store in the root
 * folder. Names are matched ignoring case but kept in the spelling found on disk. The folder list
 * is read afresh on every Count, GetNameById and lookup, so an id follows the listing order at the
 * moment of each call.
 */
using System.Collections.Generic;

// Player profiles (save slots), each a folder with its own settings and progress stores
internal class ScreenResources : IResourceTable
{
    private const string ProfilesFolder = "profiles";
    private const string ConfigFile = "config.txt";
    private const string ProgressFile = "progress.txt";

    private IFileAccess files;
    private ThemeSet stores;
    private string currentName;

    public ScreenResources(IFileAccess files)
    {
        this.files = files;
        stores = new ThemeSet(new ConfigStore(files, "", ConfigFile));
    }

    // Settings is the loaded profile's settings, Progress its progress (both the app-wide store when none is loaded)
    public ThemeSet Stores
    {
        get { return stores; }
    }

    private string[] Names
    {
        get { return files.ListFolders(ProfilesFolder); }
    }

    private static string FolderOf(string name)
    {
        return System.IO.Path.Combine(ProfilesFolder, name);
    }

    public uint Count
    {
        get { return (uint)Names.Length; }
    }

    /// <summary>
    /// id indexes the current folder listing; an id of Count or more throws from the array access.
    /// </summary>
    public string GetNameById(uint id)
    {
        return Names[id];
    }

    /// <summary>
    /// Returns the on-disk spelling of the first folder equal to name ignoring case, or null, so
    /// "Rat" and "RAT" count as one profile.
    /// </summary>
    private string FindName(string name)
    {
        foreach (string existing in Names)
        {
            if (string.Compare(existing, name, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                return existing;
            }
        }

        return null;
    }

    public bool CanCreate(string name)
    {
        // Rejects blank names, names with leading or trailing white space, and "." and "..", which
        // Path.Combine would turn into the profiles folder itself or its parent.
        if (name.Trim().Length == 0 || name != name.Trim() || name == "." || name == "..")
        {
            return false;
        }

        if (name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
        {
            return false;
        }

        // Duplicates are refused ignoring case, so "rat" cannot be created beside "Rat".
        return FindName(name) == null;
    }

    // Creates the profile and loads it
    public void Create(string name)
    {
        if (!CanCreate(name))
        {
            throw new EngineException("Cannot create profile: " + name);
        }

        files.CreateFolder(FolderOf(name));
        Load(name);
    }

    public bool Rename(string name, string newName)
    {
        string existing = FindName(name);

        // A change of case alone is refused, because FindName finds the old folder under newName.
        if (existing == null || !CanCreate(newName))
        {
            return false;
        }

        try
        {
            files.MoveFolder(FolderOf(existing), FolderOf(newName));
        }
        catch (System.IO.IOException)
        {
            return false;
        }

        // Only the open profile is reloaded, so its stores point at files in the renamed folder.
        if (existing == currentName)
        {
            Load(newName);
        }

        return true;
    }

    // Deletes the profile; false if there is none of that name or it could not be deleted
    public bool Delete(string name)
    {
        string existing = FindName(name);

        if (existing == null)
        {
            return false;
        }

        // The open profile is unloaded first, so Stores falls back to the app-wide store before
        // its folder goes; if the delete then fails, the profile stays unloaded.
        if (existing == currentName)
        {
            Unload();
        }

        try
        {
            files.DeleteFolder(FolderOf(existing));
        }
        catch (System.IO.IOException)
        {
            return false;
        }

        return true;
    }

    // Loads the profile: its stores become Stores.Settings and Stores.Progress
    public void Load(string name)
    {
        string existing = FindName(name);

        if (existing == null)
        {
            throw new EngineException("Profile not found: " + name);
        }

        // currentName keeps the on-disk spelling, which Rename and Delete compare with ==.
        currentName = existing;
        stores.Settings = new ConfigStore(files, FolderOf(existing), ConfigFile);
        stores.Progress = new ConfigStore(files, FolderOf(existing), ProgressFile);
    }

    public bool IsOpen
    {
        get { return currentName != null; }
    }

    public string ProfileName
    {
        get { return (currentName == null) ? "" : currentName; }
    }

    // Unloads the profile: back to the app-wide store
    public void Unload()
    {
        currentName = null;
        stores.Reset();
    }

    /// <summary>
    /// Holds the two stores readers go through; Reset points both back at the shared store given at
    /// construction.
    /// </summary>
    internal class ThemeSet
    {
        private IConfigStore shared;
        private IConfigStore progress;
        private IConfigStore settings;

        public ThemeSet(IConfigStore shared)
        {
            this.shared = shared;
            Reset();
        }

        public void Reset()
        {
            settings = shared;
            progress = shared;
        }

        public IConfigStore Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public IConfigStore Progress
        {
            get { return progress; }
            set { progress = value; }
        }
    }
}
