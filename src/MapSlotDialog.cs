/// <summary>
/// Holds menu panels for custom maps and profiles. MapSlotDialog lists the custom-level maps in a
/// pager of five slots and starts the selected one. TextEntryPanelBase builds a name entry form
/// with create, enter and initially hidden cancel buttons and rejects an empty name, leaving the
/// prompt id and CreateFolder to subclasses. CreateFolderPanel creates a new profile, and
/// RenameFolderPanel renames the profile whose name was passed to SetPrefill, which must be called
/// before the form is submitted.
/// </summary>
class MapSlotDialog : GlowButtonBase
{
    const int slotCount = 5;

    ListItem[] slots = new ListItem[slotCount];

    ListPager pager;
    ArrowButton previousButton;
    ArrowButton nextButton;

    ScalableWidget playButton;
    ScalableWidget backButton;

    public MapSlotDialog()
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();

        for (int i = 0; i < slotCount; i++)
        {
            slots[i] = new ListItem(SkinLayout.Instance);
            // Placeholder text with the slot index shows until OnShowing hands the pager the real
            // map list.
            slots[i].SetText(StringTable.Get(3026) + i);
            AddChild(slots[i], true);
        }

        previousButton = new ArrowButton(SkinLayout.Instance, 82u);
        AddChild(previousButton, false);

        nextButton = new ArrowButton(SkinLayout.Instance, 83u);
        AddChild(nextButton, false);

        pager = new ListPager(previousButton, nextButton, slots);

        playButton = new ScalableWidget(SkinLayout.Instance);
        playButton.SetTextId(33u);
        AddChild(playButton, true);

        backButton = new ScalableWidget(SkinLayout.Instance);
        backButton.SetTextId(5u);
        AddChild(backButton, true);
    }

    public override void OnShowing()
    {
        pager.SetEntries(Level.ListMaps(Level.LevelId.Custom));
    }

    public override void OnSelected(ChildWidget sender)
    {
        if (sender == playButton)
        {
            // The selected map is taken from slots[0].NextSelected; a null result leaves Play
            // doing nothing.
            ListItem selected = slots[0].NextSelected;
            if (selected == null)
                return;

            GameSession.Instance.StartLevel(true, Level.LevelId.Custom, selected.Text.ToString(), "");
            // Starts the custom level by the selected name, then fades to the start screen at half
            // the default speed.
            TransitionTo(ComponentHub.Instance.StartStopScreen, DefaultFadeSpeed / 2f, 100f, false);
        }
        if (sender == backButton)
        {
            Activate();
        }
    }

    public override void Activate()
    {
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }
}

abstract class TextEntryPanelBase : GlowButtonBase
{
    protected LabelElement nameLabel;
    protected TextBoxElement nameField;
    protected ScalableWidget createButton;
    protected ScalableWidget enterButton;
    protected ScalableWidget cancelEntryButton;
    protected Binding entryDialog;

    protected TextEntryPanelBase()
    {
    }

    protected abstract uint GetPromptId();

    protected abstract void CreateFolder();

    public virtual void SetPrefill(string text)
    {
        nameField.SetText(text);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        nameLabel = new LabelElement(SkinLayout.Instance.SmallBoxStyle, GetPromptId());
        AddChild(nameLabel, true);

        AddChild(new Divider(SkinLayout.Instance), true);

        nameField = new TextBoxElement(SkinLayout.Instance);
        // Input is limited to a fixed set of allowed characters and at most 20 characters.
        nameField.AllowedChars = StringTable.Get(3035);
        nameField.MaxLength = 20u;
        AddChild(nameField, true);

        AddChild(new Divider(SkinLayout.Instance), true);

        createButton = new ScalableWidget(SkinLayout.Instance, 0u);
        AddChild(createButton, true);

        enterButton = new ScalableWidget(SkinLayout.Instance, 1u);
        AddChild(enterButton, true);

        cancelEntryButton = new ScalableWidget(SkinLayout.Instance, 4u);
        AddChild(cancelEntryButton, true);
        // Cancel starts hidden and takes the enter button's vertical offset, so a subclass can
        // show one in place of the other.
        cancelEntryButton.IsVisible = false;
        cancelEntryButton.OffsetY = enterButton.OffsetY;

        entryDialog = new Binding(SkinLayout.Instance);
    }

    public override void OnSelected(ChildWidget sender)
    {
        // Submitting the text box acts like pressing create; an empty name shows message 13
        // instead.
        if (sender == createButton || sender == nameField)
        {
            if (nameField.Text == "")
            {
                entryDialog.ShowMessage(this, 13u, 0u);
                return;
            }
            CreateFolder();
            return;
        }

        if (sender == enterButton)
        {
            Activate();
            return;
        }

        // Cancel unloads the profiles before returning to the results screen.
        if (sender == cancelEntryButton)
        {
            GameEngine.Instance.Profiles.Unload();
            PushScreen(ComponentHub.Instance.ResultsScreen, false);
        }
    }

    protected string EnteredName()
    {
        return nameField.Text;
    }

    protected void ShowEntryError(uint messageId)
    {
        entryDialog.ShowMessage(this, messageId, 0u);
    }
}

class CreateFolderPanel : TextEntryPanelBase
{
    public CreateFolderPanel()
    {
    }

    protected override uint GetPromptId()
    {
        return 18u;
    }

    public override void OnShown()
    {
        // Enter is offered only when a profile exists; otherwise cancel takes its place.
        enterButton.IsVisible = GameEngine.Instance.Profiles.Count != 0u;
        cancelEntryButton.IsVisible = !enterButton.IsVisible;
    }

    public override void Activate()
    {
        if (GameEngine.Instance.Profiles.Count != 0u)
            PushScreen(ComponentHub.Instance.SaveSlotMenu, false);
    }

    protected override void CreateFolder()
    {
        // A name rejected by CanCreate shows message 15 and keeps the panel open.
        if (!GameEngine.Instance.Profiles.CanCreate(EnteredName()))
        {
            ShowEntryError(15u);
            return;
        }

        GameEngine.Instance.Profiles.Create(EnteredName());
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }
}

class RenameFolderPanel : TextEntryPanelBase
{
    string originalName;

    public RenameFolderPanel()
    {
    }

    public override void SetPrefill(string text)
    {
        // Remembers the name being renamed, which CreateFolder passes to Rename, so SetPrefill
        // must run before submission.
        originalName = text;
        base.SetPrefill(text);
    }

    protected override uint GetPromptId()
    {
        return 19u;
    }

    public override void Activate()
    {
        PushScreen(ComponentHub.Instance.SaveSlotMenu, false);
    }

    protected override void CreateFolder()
    {
        // If Rename returns false, message 16 is shown. On success the slot menu is shown and
        // refreshed with the new name.
        if (!GameEngine.Instance.Profiles.Rename(originalName, EnteredName()))
        {
            ShowEntryError(16u);
            return;
        }

        PushScreen(ComponentHub.Instance.SaveSlotMenu, false);
        ComponentHub.Instance.SaveSlotMenu.RefreshSlots(EnteredName());
    }
}
