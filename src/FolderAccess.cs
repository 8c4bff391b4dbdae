/*
 * Gives file and folder operations below a root folder that each subclass supplies through
 * BasePath. Every method first turns its relative names into absolute paths with GetFullPath.
 * Listings are returned relative to the folder asked for and sorted. Writers create their folder
 * before opening the file.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// File access below a root folder; names are relative to it
/// </summary>
internal abstract class FolderAccess : IFileAccess
{
    public abstract string BasePath { get; }

    public string GetFullPath(string path)
    {
        // Path.GetFullPath resolves "." and ".." segments. Because Path.Combine keeps a rooted
        // second argument as it is, an absolute path ignores BasePath.
        return Path.GetFullPath(Path.Combine(BasePath, path));
    }

    public List<string> ListFilesAt(string directory, string pattern, bool recursive)
    {
        List<string> files = new List<string>();
        string folder = GetFullPath(directory);

        // A missing folder gives an empty list rather than an exception.
        if (!Directory.Exists(folder))
        {
            return files;
        }

        foreach (string file in Directory.GetFiles(folder, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
        {
            // Example: folder "/root/saves" and file "/root/saves/a/b.sav" give "a/b.sav".
            files.Add(Path.GetRelativePath(folder, file));
        }

        files.Sort();
        return files;
    }

    public bool IsSamePath(string first, string second)
    {
        // Compares the resolved strings exactly, so paths that differ only in case count as
        // different.
        return GetFullPath(first) == GetFullPath(second);
    }

    public StreamWriter OpenWriteAt(string directory, string fileName)
    {
        // The folder is created first so a new subfolder does not make the writer fail. The false
        // argument overwrites any existing file instead of appending to it.
        Directory.CreateDirectory(GetFullPath(directory));
        return new StreamWriter(GetFullPath(Path.Combine(directory, fileName)), false);
    }

    public StreamReader OpenReadAt(string directory, string fileName)
    {
        return new StreamReader(GetFullPath(Path.Combine(directory, fileName)));
    }

    public StreamWriter OpenWriter(string fileName)
    {
        return OpenWriteAt("", fileName);
    }

    public string[] ListFolders(string folder)
    {
        if (!Directory.Exists(GetFullPath(folder)))
        {
            return new string[0];
        }

        // GetDirectories returns full paths; the loop below cuts each down to its last segment,
        // the folder's own name.
        string[] folders = Directory.GetDirectories(GetFullPath(folder));

        for (int i = 0; i < folders.Length; i++)
        {
            folders[i] = Path.GetFileName(folders[i]);
        }

        // Ordinal sorting gives the same order on every culture. ListFilesAt, by contrast, sorts
        // with the default comparer.
        System.Array.Sort(folders, System.StringComparer.Ordinal);
        return folders;
    }

    public void CreateFolder(string folder)
    {
        Directory.CreateDirectory(GetFullPath(folder));
    }

    public void DeleteFolder(string folder)
    {
        // The true argument also deletes everything inside the folder.
        Directory.Delete(GetFullPath(folder), true);
    }

    public void MoveFolder(string folder, string newFolder)
    {
        Directory.Move(GetFullPath(folder), GetFullPath(newFolder));
    }

    public void CreateRootFolder()
    {
        Directory.CreateDirectory(BasePath);
    }
}
