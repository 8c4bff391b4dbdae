/// <summary>
/// Builds an overlay menu with a header, one option that is always shown, two more added only when
/// ShowExtraOptions is set, and two list-style entries, separated by dividers of varying height.
/// OnEnter creates each widget and keeps it in a field, so OnSelected can match the chosen child by
/// reference and push the screen that ComponentHub holds for it. The back entry calls Activate,
/// which pushes the results screen rather than closing this one.
/// </summary>
internal class ExtraMenu : GlowButtonBase
{
    private LabelElement headerLabel;
    private ScalableWidget steeringButton;
    private ScalableWidget gearButton;
    private ScalableWidget fuelButton;
    private ScalableWidget heatButton;
    private ScalableWidget backButton;

    public override bool IsOverlay
    {
        get
        {
            return true;
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        headerLabel = new LabelElement(SkinLayout.Instance.LargeBoxStyle, 47u);
        AddChild(headerLabel, true);
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        steeringButton = new ScalableWidget(SkinLayout.Instance, 48u);
        AddChild(steeringButton, true);
        // When ShowExtraOptions is off, gearButton and fuelButton are never created and stay null,
        // so their branches in OnSelected never match a created widget.
        if (GameEngine.Instance.Settings.ShowExtraOptions)
        {
            AddChild(new Divider(SkinLayout.Instance, 0.25f), true);
            gearButton = new ScalableWidget(SkinLayout.Instance, 49u);
            AddChild(gearButton, true);
            AddChild(new Divider(SkinLayout.Instance, 0.25f), true);
            fuelButton = new ScalableWidget(SkinLayout.Instance, 50u);
            AddChild(fuelButton, true);
        }
        AddChild(new Divider(SkinLayout.Instance, 2f), true);
        heatButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 51u);
        AddChild(heatButton, true);
        AddChild(new Divider(SkinLayout.Instance, 1f), true);
        backButton = new ScalableWidget(SkinLayout.Instance.ListPanelStyle, 5u);
        AddChild(backButton, true);
    }

    /// <summary>
    /// The checks run in sequence without returning, which works because a selected widget equals
    /// at most one of these fields.
    /// </summary>
    public override void OnSelected(ChildWidget selected)
    {
        if (selected == steeringButton)
        {
            PushScreen(ComponentHub.Instance.AudioOptionsScreen, false);
        }
        if (selected == gearButton)
        {
            PushScreen(ComponentHub.Instance.ItemPickerScreen, false);
        }
        if (selected == fuelButton)
        {
            PushScreen(ComponentHub.Instance.BrightnessScreen, false);
        }
        if (selected == heatButton)
        {
            PushScreen(ComponentHub.Instance.DifficultyScreen, false);
        }
        if (selected == backButton)
        {
            Activate();
        }
    }

    public override void Activate()
    {
        PushScreen(ComponentHub.Instance.ResultsScreen, false);
    }

    public ExtraMenu()
    {
    }
}
