/// <summary>
/// Storage of the game assembly: a folder named after it in the app's files folder (Services.Storage)
/// </summary>
internal class AssemblyLink : FolderAccess
{
    /// <summary>
    /// Shared through Instance; both Assembly and Activity must be assigned before BasePath is
    /// read.
    /// </summary>
    private static AssemblyLink instance;

    private System.Reflection.Assembly assembly;

    private Android.App.Activity activity;

    public static AssemblyLink Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AssemblyLink();
            }

            return instance;
        }
    }

    public System.Reflection.Assembly Assembly
    {
        get { return assembly; }
        set { assembly = value; }
    }

    public Android.App.Activity Activity
    {
        get { return activity; }
        set { activity = value; }
    }

    public override string BasePath
    {
        get
        {
            // Either link missing makes every FolderAccess call on this object throw, because each
            // of them resolves its path through BasePath.
            if (activity == null || assembly == null)
            {
                throw new EngineException("No activity or assembly linked for the storage folder");
            }

            // Example: files directory "<files>" and an assembly named "Game" give "<files>/Game".
            // GetName().Name is the simple name, without version or culture.
            return System.IO.Path.Combine(activity.FilesDir.AbsolutePath, assembly.GetName().Name);
        }
    }
}
