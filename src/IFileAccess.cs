/// <summary>
/// Files and folders under one root folder of the device
/// </summary>
internal interface IFileAccess : IPathService
{
    System.IO.StreamWriter OpenWriter(string fileName);

    string[] ListFolders(string folder);
    void CreateFolder(string folder);
    void DeleteFolder(string folder);
    void MoveFolder(string folder, string newFolder);
    /// <summary>
    /// Creates the root folder that the other folder paths live under.
    /// </summary>
    void CreateRootFolder();
}
