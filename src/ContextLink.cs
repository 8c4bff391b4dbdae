/*
 * Serves the app's bundled assets as a read-only file source. Each call reaches the assets through
 * the linked Context, which must be set first. FileExists tests a path by opening it, and
 * OpenResource and the recursive listing build on that test. Writing, copying and deleting are
 * refused.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The app's assets, read-only (Services.Input)
/// </summary>
internal class ContextLink : IInputProvider
{
    /// <summary>
    /// Created on first use by Instance; every caller then shares this one object and the Context
    /// set on it.
    /// </summary>
    private static ContextLink instance;

    private Android.Content.Context context;

    public static ContextLink Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ContextLink();
            }

            return instance;
        }
    }

    public Android.Content.Context Context
    {
        get { return context; }
        set { context = value; }
    }

    private Android.Content.Res.AssetManager Assets
    {
        get
        {
            // Any asset access before Context is assigned throws an EngineException, not a null
            // reference error.
            if (context == null)
            {
                throw new EngineException("No context linked for the assets");
            }

            return context.Assets;
        }
    }

    public bool IsReadOnly
    {
        get { return true; }
    }

    /// <summary>
    /// Opens the asset at path, else the first of path + extension that exists
    /// </summary>
    public Stream OpenResource(string path, string[] extensions)
    {
        // Example: path "ui/logo" with extensions [".png", ".jpg"] tries "ui/logo", then
        // "ui/logo.png", then "ui/logo.jpg", and opens the first that FileExists accepts.
        if (FileExists(path))
        {
            return Assets.Open(path);
        }

        foreach (string extension in extensions)
        {
            if (FileExists(path + extension))
            {
                return Assets.Open(path + extension);
            }
        }

        // Reached when neither the bare path nor any path + extension opens, including when
        // extensions is empty.
        throw new FileNotFoundException("Resource not found: " + path, path);
    }

    /// <summary>
    /// Asset file names in directory (relative to it), sub folders' too when recursive
    /// </summary>
    public List<string> ListFiles(string directory, bool recursive)
    {
        // Names come back relative to directory, so "levels" holding "w1/a.txt" gives "w1/a.txt"
        // when recursive.
        List<string> files = new List<string>();
        AddFiles(files, directory, "", recursive);
        return files;
    }

    private void AddFiles(List<string> files, string directory, string prefix, bool recursive)
    {
        // Asset listings return both files and folders, so each name is told apart with FileExists
        // below.
        foreach (string name in Assets.List(directory))
        {
            // The asset root is the empty string, where names need no separator in front.
            string path = (directory == "") ? name : (directory + "/" + name);

            // A name that cannot be opened as a stream is taken to be a folder; it is descended
            // only when recursive.
            if (FileExists(path))
            {
                files.Add(prefix + name);
            }
            else if (recursive)
            {
                AddFiles(files, path, prefix + name + "/", true);
            }
        }
    }

    public bool FileExists(string path)
    {
        // The stream is opened only to prove the path exists and is disposed at once. Any
        // exception, such as a missing path or a folder, gives false.
        try
        {
            using (Stream stream = Assets.Open(path))
            {
                return true;
            }
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public StreamWriter OpenWrite(string path)
    {
        throw new System.UnauthorizedAccessException("The assets are read-only: " + path);
    }

    public StreamReader OpenRead(string path)
    {
        return new StreamReader(Assets.Open(path));
    }

    public bool Copy(string source, string destination)
    {
        // Assets cannot be changed, so Copy and DeleteFile report failure without doing anything.
        return false;
    }

    public bool DeleteFile(string path)
    {
        return false;
    }
}
