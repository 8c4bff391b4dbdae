/*
 * Provides the shared file-name prompt behind the editor's open and save dialogs: a title, a text
 * box, a paged list of the maps stored for the editor's level, and OK and Cancel buttons. OK trims
 * the text, rejects an empty name with message 101, then calls the subclass ApplyInput. The load
 * subclass opens the named map if it exists, and the save subclass saves under the name, asking
 * first before overwriting. Both return to the editor by transition, and the editor is drawn
 * behind the dimmed dialog while it is shown.
 */
using System;
using System.Text;

abstract class TextPromptBase : WidgetContainer
{
    MapEditor screen;

    LabelElement titleLabel;

    TextBoxElement filenameBox;

    const int maxChecks = 6;

    ListItem[] entries = new ListItem[maxChecks];

    ListPager pager;
    ArrowButton previousButton;
    ArrowButton nextButton;

    ScalableWidget okButton;
    ScalableWidget cancelButton;

    Binding resultLabel;

    protected abstract void ApplyInput();

    protected MapEditor Editor
    {
        get { return screen; }
    }

    protected string PromptText
    {
        set { titleLabel.SetText(value); }
    }

    protected string EnteredText
    {
        get { return filenameBox.Text.ToString(); }
    }

    /// <summary>
    /// With extra info, the message text, a separator string and the extra text are joined into one
    /// message; otherwise only the message id is shown.
    /// </summary>
    protected void ShowError(uint resultId, string extraInfo = "")
    {
        if (extraInfo == "")
            resultLabel.ShowMessage(this, resultId, 0u);
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GameEngine.Instance.Texts.BuildLabel(resultId));
            sb.Append(StringTable.Get(14472));
            sb.Append(extraInfo);
            resultLabel.ShowText(this, sb, 0u);
        }
    }

    public TextPromptBase(MapEditor screen)
        : base(SkinLayout.Instance)
    {
        this.screen = screen;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        titleLabel = new LabelElement(SkinLayout.Instance);
        AddChild(titleLabel, true);

        filenameBox = new TextBoxElement(SkinLayout.Instance);
        AddChild(filenameBox, true);

        for (int i = 0; i < maxChecks; i++)
        {
            entries[i] = new ListItem(SkinLayout.Instance);
            AddChild(entries[i], true);
        }

        previousButton = new ArrowButton(SkinLayout.Instance, 82u);
        AddChild(previousButton, false);

        nextButton = new ArrowButton(SkinLayout.Instance, 83u);
        AddChild(nextButton, false);

        pager = new ListPager(previousButton, nextButton, entries);

        okButton = new ScalableWidget(SkinLayout.Instance);
        okButton.SetTextId(0u);
        AddChild(okButton, true);

        cancelButton = new ScalableWidget(SkinLayout.Instance);
        cancelButton.SetTextId(1u);
        AddChild(cancelButton, true);

        resultLabel = new Binding(SkinLayout.Instance);
    }

    /// <summary>
    /// Each showing clears the box and reloads the list, so maps saved since the last visit appear.
    /// </summary>
    public override void OnShowing()
    {
        filenameBox.SetText("");
        pager.SetEntries(Level.ListMaps(Editor.Map));
        ComponentHub.Instance.ParticleEmitter.ClearParticles(true);
    }

    public override void OnLateUpdate()
    {
        ComponentHub.Instance.ParticleEmitter.UpdateParticles();
    }

    /// <summary>
    /// While shown, the editor renders behind the dialog; otherwise the background is plain black,
    /// with sparks scaled by the transition.
    /// </summary>
    public override void DrawBackground(ISpriteBatch batch)
    {
        if (IsShown)
            Editor.Render(batch);
        else
            batch.Submit(new Rgb(0, 0, 0));

        ComponentHub.Instance.ParticleEmitter.DrawSparks(batch, TransitionPercent / 100f);
    }

    public override void DrawFrame(ISpriteBatch batch, float x, float y, float width, float height)
    {
        batch.Submit(new Rgba(0, 0, 0, 128).ScaleAlphaPercent(TransitionPercent));
    }

    /// <summary>
    /// Choosing a list entry copies its name into the text box, which is what OK acts on.
    /// </summary>
    public override void OnValueChanged(ChildWidget sender)
    {
        foreach (ListItem entry in entries)
        {
            if (sender == entry && entry.IsSelected)
                filenameBox.SetText(entry.Text);
        }
    }

    public override void OnTextEdited(ChildWidget sender)
    {
        if (sender == filenameBox)
            entries[0].ClearFollowing();
    }

    public override void OnSelected(ChildWidget sender)
    {
        if (sender == okButton)
        {
            // The trimmed text is written back to the box, so EnteredText in ApplyInput sees the
            // trimmed name.
            filenameBox.SetText(filenameBox.Text.Trim());
            if (filenameBox.Text.Length == 0)
            {
                ShowError(101u);
                return;
            }
            ApplyInput();
        }
        if (sender == cancelButton)
        {
            Activate();
        }
    }

    public override void Activate()
    {
        TransitionTo(Editor, Editor.PressScale, 100f, true);
    }
}

class LoadMapDialog : TextPromptBase
{
    public LoadMapDialog(MapEditor screen)
        : base(screen)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();

        PromptText = StringTable.Get(2981);
    }

    protected override void ApplyInput()
    {
        try
        {
            // A missing map shows message 102 and keeps the dialog open. Any exception from the
            // check or the load is shown with message 100 and its text.
            if (!Level.MapExists(Editor.Map, EnteredText))
            {
                ShowError(102u);
                return;
            }

            Editor.OpenExistingMap(EnteredText);
            TransitionTo(Editor, Editor.PressScale, 100f, true);
        }
        catch (Exception ex)
        {
            ShowError(100u, ex.Message);
        }
    }
}

class SaveMapDialog : TextPromptBase
{
    Binding overwritePrompt;

    public SaveMapDialog(MapEditor screen)
        : base(screen)
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();

        PromptText = StringTable.Get(2991);
        overwritePrompt = new Binding(SkinLayout.Instance);
    }

    protected override void ApplyInput()
    {
        try
        {
            // An existing name defers saving until the overwrite prompt answers through
            // OnDialogResult.
            if (Level.MapExists(Editor.Map, EnteredText))
            {
                overwritePrompt.ShowConfirm(this, 103u, 0u, 1u);
                return;
            }

            SaveAndClose();
        }
        catch (Exception ex)
        {
            ShowError(100u, ex.Message);
        }
    }

    public override void OnDialogResult(Binding sender)
    {
        if (sender == overwritePrompt)
        {
            SaveAndClose();
        }
    }

    void SaveAndClose()
    {
        Editor.SaveExistingMap(EnteredText);
        TransitionTo(Editor, Editor.PressScale, 100f, true);
    }
}
