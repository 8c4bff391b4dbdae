/// <summary>
/// The app's files folder (Services.FileSystem)
/// </summary>
internal class ActivityLink : FolderAccess
{
    /// <summary>
    /// Created on first use by Instance, so every caller shares this one object and the Activity
    /// set on it.
    /// </summary>
    private static ActivityLink instance;

    private Android.App.Activity activity;

    public static ActivityLink Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ActivityLink();
            }

            return instance;
        }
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
            if (activity == null)
            {
                // Reading BasePath before Activity is assigned fails here with an EngineException,
                // not later with a null reference error.
                throw new EngineException("No activity linked for the files folder");
            }

            return activity.FilesDir.AbsolutePath;
        }
    }
}
