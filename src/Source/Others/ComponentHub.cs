/// <summary>
/// Provides one shared, lazily created hub that builds every screen, panel and dialog, along with
/// the particle emitter, the navigator and two map editors, and hands them out through read-only
/// getters. All fields are built by their initializers, so they are created when the first read of
/// Instance runs the private constructor. That first read therefore constructs every component at
/// once, and each getter afterwards returns the same object. Code that pushes or moves to a screen
/// through these getters reuses one object and whatever state it kept from earlier use.
/// StartStopScreen does this with ResultsScreen.
/// </summary>
internal class ComponentHub
{
    /// <summary>
    /// Stays null until the first read of Instance; after that it always holds the one hub.
    /// </summary>
    private static ComponentHub instance = null;
    private ParticleEmitter particleEmitter = new ParticleEmitter();
    private SaveSlotMenu saveSlotMenu = new SaveSlotMenu();
    private CreateFolderPanel createFolderPanel = new CreateFolderPanel();
    private RenameFolderPanel renameFolderPanel = new RenameFolderPanel();
    private NameEntryScreen nameEntryScreen = new NameEntryScreen();
    private ResultsScreen resultsScreen = new ResultsScreen();
    private ExtraMenu extraMenu = new ExtraMenu();
    private AudioOptionsScreen audioOptionsScreen = new AudioOptionsScreen();
    private ItemPickerScreen itemPickerScreen = new ItemPickerScreen();
    private BrightnessScreen brightnessScreen = new BrightnessScreen();
    private DifficultyScreen difficultyScreen = new DifficultyScreen();
    private MapSlotDialog mapSlotDialog = new MapSlotDialog();
    private ExtrasScreen extrasScreen = new ExtrasScreen();
    private CreateProfileScreen createProfileScreen = new CreateProfileScreen();
    private Navigator navigator = new Navigator();
    private StartStopScreen startStopScreen = new StartStopScreen();
    /// <summary>
    /// Both editors share a type and differ only in the level id passed to their constructors:
    /// First here and Second on the next line.
    /// </summary>
    private MapEditor firstMapEditor = new MapEditor(Level.LevelId.First);
    private MapEditor secondMapEditor = new MapEditor(Level.LevelId.Second);

    /// <summary>
    /// Private, so Instance is the only way to obtain a hub.
    /// </summary>
    private ComponentHub()
    { }

    public static ComponentHub Instance
    {
        get
        {
            // The first call creates the hub and, with it, every component; later calls skip this
            // and return the stored object.
            if (instance == null)
            {
                instance = new ComponentHub();
            }
            return instance;
        }
    }

    public ParticleEmitter ParticleEmitter
    {
        get { return particleEmitter; }
    }

    public SaveSlotMenu SaveSlotMenu
    {
        get { return saveSlotMenu; }
    }

    public CreateFolderPanel CreateFolderPanel
    {
        get { return createFolderPanel; }
    }

    public RenameFolderPanel RenameFolderPanel
    {
        get { return renameFolderPanel; }
    }

    public NameEntryScreen NameEntryScreen
    {
        get { return nameEntryScreen; }
    }

    public ResultsScreen ResultsScreen
    {
        get { return resultsScreen; }
    }

    public ExtraMenu ExtraMenu
    {
        get { return extraMenu; }
    }

    public AudioOptionsScreen AudioOptionsScreen
    {
        get { return audioOptionsScreen; }
    }

    public ItemPickerScreen ItemPickerScreen
    {
        get { return itemPickerScreen; }
    }

    public BrightnessScreen BrightnessScreen
    {
        get { return brightnessScreen; }
    }

    public DifficultyScreen DifficultyScreen
    {
        get { return difficultyScreen; }
    }

    public MapSlotDialog MapSlotDialog
    {
        get { return mapSlotDialog; }
    }

    public ExtrasScreen ExtrasScreen
    {
        get { return extrasScreen; }
    }

    public CreateProfileScreen CreateProfileScreen
    {
        get { return createProfileScreen; }
    }

    public StartStopScreen StartStopScreen
    {
        get { return startStopScreen; }
    }

    public Navigator Navigator
    {
        get { return navigator; }
    }

    public MapEditor FirstMapEditor
    {
        get { return firstMapEditor; }
    }

    public MapEditor SecondMapEditor
    {
        get { return secondMapEditor; }
    }
}
