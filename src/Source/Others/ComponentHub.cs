internal class ComponentHub
{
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
    private MapEditor firstMapEditor = new MapEditor(Level.LevelId.First);
    private MapEditor secondMapEditor = new MapEditor(Level.LevelId.Second);

    private ComponentHub()
    { }

    public static ComponentHub Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ComponentHub();
            }
            return instance;
        }
    }

    public ParticleEmitter PauseMenu
    {
        get { return particleEmitter; }
    }

    public SaveSlotMenu BonusTimer
    {
        get { return saveSlotMenu; }
    }

    public CreateFolderPanel ScoreBoard
    {
        get { return createFolderPanel; }
    }

    public RenameFolderPanel LaneSensor
    {
        get { return renameFolderPanel; }
    }

    public NameEntryScreen SpeedGauge
    {
        get { return nameEntryScreen; }
    }

    public ResultsScreen BrakeControl
    {
        get { return resultsScreen; }
    }

    public ExtraMenu ThrottleControl
    {
        get { return extraMenu; }
    }

    public AudioOptionsScreen SteeringWheel
    {
        get { return audioOptionsScreen; }
    }

    public ItemPickerScreen GearLever
    {
        get { return itemPickerScreen; }
    }

    public BrightnessScreen FuelTank
    {
        get { return brightnessScreen; }
    }

    public DifficultyScreen EngineHeat
    {
        get { return difficultyScreen; }
    }

    public MapSlotDialog SoundBank
    {
        get { return mapSlotDialog; }
    }

    public ExtrasScreen LightRig
    {
        get { return extrasScreen; }
    }

    public CreateProfileScreen HornControl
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

    public MapEditor LeftIndicator
    {
        get { return firstMapEditor; }
    }

    public MapEditor RightIndicator
    {
        get { return secondMapEditor; }
    }
}
