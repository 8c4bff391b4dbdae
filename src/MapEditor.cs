/*
 * Runs a map editing screen: a left tool panel of four switchable tool categories plus readout and
 * help icons, a right action panel for file, play and undo commands, and a status bar. Refresh
 * lazily creates the document and view overlay that the drawing, input and file methods
 * dereference, so it must run before any of them. Touch ends on the canvas go to the tool selected
 * through firstCategory, which also draws a preview each frame. File commands ask for confirmation
 * when the document is modified and go through LoadMapDialog and SaveMapDialog, which call back
 * into OpenExistingMap and SaveExistingMap.
 */
using System;
using System.Text;

class MapEditor : UiScreen
{
    Level.LevelId levelId;
    StringBuilder titleText;
    DocumentHost document;
    ResultsOverlay overlay;
    const string blankMapName = "<new map>";

    /// <summary>
    /// Holds the shown map name. Its initial value marks a map that has never been saved, and Save,
    /// PlayTest, RequestNew and RequestOpen compare against the same string table entry to detect
    /// that state.
    /// </summary>
    StringBuilder fileName = new StringBuilder(StringTable.Get(2948));
    Mesh ratMesh = RatController.CreateBodyShape();
    /// <summary>
    /// One sprite batch is reused for the grid, mesh and document passes in DrawContent.
    /// </summary>
    SpriteBatch spriteBatch = new SpriteBatch(StringTable.Get(2958), 1500u, false);

    AnchoredPosition toolPanel;

    ToolbarIcons.SwitchingControl firstCategory;
    ToolbarIcons.ScoreControlBase selectTool;
    ToolbarIcons.ScoreControlBase toggleSelectTool;
    ToolbarIcons.ScoreControlBase addSelectTool;
    ToolbarIcons.ScoreControlBase removeSelectTool;
    ControlBase badgeTool;

    ToolbarIcons.SwitchingControl secondCategory;
    ToolbarIcons.ScoreControlBase switchTool;
    ToolbarIcons.ScoreControlBase counterTool;
    ToolbarIcons.ScoreControlBase timerTool;
    ToolbarIcons.ScoreControlBase lightTool;

    ToolbarIcons.SwitchingControl thirdCategory;
    ToolbarIcons.ScoreControlBase zigzagTool;
    ToolbarIcons.ScoreControlBase medalTool;
    ToolbarIcons.ScoreControlBase textLabelTool;
    ToolbarIcons.ScoreControlBase pulseTool;

    ToolbarIcons.SwitchingControl fourthCategory;
    ToolbarIcons.ScoreControlBase amplifierTool;
    ToolbarIcons.ScoreControlBase converterTool;
    ToolbarIcons.ScoreControlBase signalConverterTool;
    ToolbarIcons.ScoreControlBase switchOutputTool;
    ToolbarIcons.ScoreControlBase delayTool;

    ControlBase readoutButton;
    ControlBase helpButton;
    /// <summary>
    /// Toggled by helpButton; OnPostRender draws the help layer while it is set, even when the
    /// screen is leaving.
    /// </summary>
    bool showHelp;

    AnchoredPosition actionPanel;
    ControlBase exitButton;
    ControlBase newButton;
    ControlBase openButton;
    ControlBase saveButton;
    ControlBase saveAsButton;
    ControlBase playButton;
    ControlBase undoButton;
    ControlBase redoButton;

    Binding errorPrompt;
    Binding exitPrompt;
    Binding newPrompt;
    Binding openPrompt;

    StatusBarPanel statusPanel;
    LoadMapDialog loadDialog;
    SaveMapDialog saveDialog;

    /// <summary>
    /// Overlay origin saved when the secondary pointer goes down; it is non-null while a pointer
    /// drag-pan is in progress.
    /// </summary>
    Vector? panStart;
    /// <summary>
    /// Overlay origin saved when a second touch starts; it is non-null during a two-finger pan and
    /// suppresses the touch preview and tool placement.
    /// </summary>
    Vector? pinchStart;

    public MapEditor(Level.LevelId levelId)
    {
        this.levelId = levelId;
    }

    public Level.LevelId Map
    {
        get { return levelId; }
    }

    public override uint ClipMask
    {
        get { return 7u; }
    }

    public override void Initialize()
    {
        titleText = new StringBuilder(Level.GetTitle(levelId));

        // Category rows stack 24 units apart from 0, so the categories sit at 0, 24, 48 and 72.
        // Each 2.5 gap then puts the readout at 98.5 and the help icon at 125.
        float y = 0f;
        toolPanel = new PanelLayout.FramePanel(AnchoredPosition.AnchorSide.Left, 48f);
        AddPanel(toolPanel);

        firstCategory = new ToolbarIcons.SwitchingControl(y);
        y += 24f;
        toolPanel.AddItem(firstCategory);

        secondCategory = new ToolbarIcons.SwitchingControl(y);
        y += 24f;
        toolPanel.AddItem(secondCategory);

        thirdCategory = new ToolbarIcons.SwitchingControl(y);
        y += 24f;
        toolPanel.AddItem(thirdCategory);

        fourthCategory = new ToolbarIcons.SwitchingControl(y);
        y += 24f;
        toolPanel.AddItem(fourthCategory);

        y += 2.5f;
        readoutButton = new ToolbarIcons.ReadoutIcon(y, GetReadoutValue);
        y += 24f;
        toolPanel.AddItem(readoutButton);

        y += 2.5f;
        helpButton = new ToolbarIcons.CrossIcon(y);
        toolPanel.AddItem(helpButton);

        // Each category's tools are laid out 24 to the right of the category icon, stacked
        // downward from its Y in steps of 24. Each tool is added both to the panel and as a child
        // of its category.
        float firstY = firstCategory.Y;
        toolPanel.AddItem(new Spacer());
        selectTool = new ToolbarIcons.SignalLabelControl(24f, firstY, LevelStatus.Single);
        firstY += 24f;
        toolPanel.AddItem(selectTool);
        firstCategory.AddChild(selectTool);
        toggleSelectTool = new ToolbarIcons.SignalLabelControl(24f, firstY, LevelStatus.Toggle);
        firstY += 24f;
        toolPanel.AddItem(toggleSelectTool);
        firstCategory.AddChild(toggleSelectTool);
        addSelectTool = new ToolbarIcons.SignalLabelControl(24f, firstY, LevelStatus.On);
        firstY += 24f;
        toolPanel.AddItem(addSelectTool);
        firstCategory.AddChild(addSelectTool);
        removeSelectTool = new ToolbarIcons.SignalLabelControl(24f, firstY, LevelStatus.Off);
        firstY += 24f;
        toolPanel.AddItem(removeSelectTool);
        firstCategory.AddChild(removeSelectTool);
        badgeTool = new ToolbarIcons.BadgeControl(24f, firstY);
        toolPanel.AddItem(badgeTool);
        firstCategory.AddChild(badgeTool);

        float secondY = secondCategory.Y;
        toolPanel.AddItem(new Spacer());
        switchTool = new ToolbarIcons.SwitchControl(24f, secondY);
        secondY += 24f;
        toolPanel.AddItem(switchTool);
        secondCategory.AddChild(switchTool);
        counterTool = new ToolbarIcons.CounterControl(24f, secondY);
        secondY += 24f;
        toolPanel.AddItem(counterTool);
        secondCategory.AddChild(counterTool);
        timerTool = new ToolbarIcons.TimerControl(24f, secondY);
        secondY += 24f;
        toolPanel.AddItem(timerTool);
        secondCategory.AddChild(timerTool);
        lightTool = new ToolbarIcons.LightControl(24f, secondY);
        toolPanel.AddItem(lightTool);
        secondCategory.AddChild(lightTool);

        float thirdY = thirdCategory.Y;
        toolPanel.AddItem(new Spacer());
        zigzagTool = new ToolbarIcons.ZigzagControl(24f, thirdY, levelId);
        thirdY += 24f;
        toolPanel.AddItem(zigzagTool);
        thirdCategory.AddChild(zigzagTool);
        medalTool = new ToolbarIcons.MedalControl(24f, thirdY, levelId);
        thirdY += 24f;
        toolPanel.AddItem(medalTool);
        thirdCategory.AddChild(medalTool);
        textLabelTool = new ToolbarIcons.TextLabelControl(24f, thirdY);
        thirdY += 24f;
        toolPanel.AddItem(textLabelTool);
        thirdCategory.AddChild(textLabelTool);
        pulseTool = new ToolbarIcons.PulseControl(24f, thirdY);
        toolPanel.AddItem(pulseTool);
        thirdCategory.AddChild(pulseTool);

        float fourthY = fourthCategory.Y;
        toolPanel.AddItem(new Spacer());
        amplifierTool = new ToolbarIcons.AmplifierControl(24f, fourthY);
        fourthY += 24f;
        toolPanel.AddItem(amplifierTool);
        fourthCategory.AddChild(amplifierTool);
        converterTool = new ToolbarIcons.ConverterControl(24f, fourthY);
        fourthY += 24f;
        toolPanel.AddItem(converterTool);
        fourthCategory.AddChild(converterTool);
        signalConverterTool = new ToolbarIcons.SignalConverterControl(24f, fourthY);
        fourthY += 24f;
        toolPanel.AddItem(signalConverterTool);
        fourthCategory.AddChild(signalConverterTool);
        switchOutputTool = new ToolbarIcons.SwitchOutputControl(24f, fourthY);
        fourthY += 24f;
        toolPanel.AddItem(switchOutputTool);
        fourthCategory.AddChild(switchOutputTool);
        delayTool = new ToolbarIcons.DelayControl(24f, fourthY);
        toolPanel.AddItem(delayTool);
        fourthCategory.AddChild(delayTool);

        // Starts with the second category active and one tool preselected in every category. Touch
        // devices default to the plain select tool, others to the toggle variant.
        secondCategory.Select();
        if (GameEngine.Instance.Settings.TouchControls)
            selectTool.Select();
        else
            toggleSelectTool.Select();
        switchTool.Select();
        zigzagTool.Select();
        amplifierTool.Select();

        // Action buttons sit 24 apart with 2.5 gaps between groups: exit 0, new 26.5, open 50.5,
        // save 74.5, save as 98.5, play 125, undo 151.5, redo 175.5.
        float x = 0f;
        actionPanel = new PanelLayout.FramePanel(AnchoredPosition.AnchorSide.Right, 24f);
        AddPanel(actionPanel);

        exitButton = new ToolbarIcons.XIcon(x);
        x += 24f;
        actionPanel.AddItem(exitButton);

        x += 2.5f;
        newButton = new ToolbarIcons.CheckIcon(x);
        x += 24f;
        actionPanel.AddItem(newButton);

        openButton = new ToolbarIcons.BoltIcon(x);
        x += 24f;
        actionPanel.AddItem(openButton);

        saveButton = new ToolbarIcons.FileIcon(x);
        x += 24f;
        actionPanel.AddItem(saveButton);

        saveAsButton = new ToolbarIcons.DocumentIcon(x);
        x += 24f;
        actionPanel.AddItem(saveAsButton);

        x += 2.5f;
        playButton = new ToolbarIcons.TriangleIcon(x);
        x += 24f;
        actionPanel.AddItem(playButton);

        x += 2.5f;
        undoButton = new ToolbarIcons.FlagLeftIcon(x);
        x += 24f;
        actionPanel.AddItem(undoButton);

        redoButton = new ToolbarIcons.FlagRightIcon(x);
        actionPanel.AddItem(redoButton);

        // Each prompt is a separate Binding, so OnDialogResult can tell which confirmation
        // answered by comparing the sender.
        errorPrompt = new Binding(SkinLayout.Instance);
        exitPrompt = new Binding(SkinLayout.Instance);
        newPrompt = new Binding(SkinLayout.Instance);
        openPrompt = new Binding(SkinLayout.Instance);

        statusPanel = new StatusBarPanel();
        AddPanel(statusPanel);

        loadDialog = new LoadMapDialog(this);
        saveDialog = new SaveMapDialog(this);
    }

    /// <summary>
    /// Passed to the readout icon as a callback, so it reads the current document at query time and
    /// needs Refresh to have created one.
    /// </summary>
    uint GetReadoutValue()
    {
        return document.ReadoutValue;
    }

    public override void Refresh()
    {
        // Creates the first empty document and overlay on the first refresh only; later refreshes
        // keep the open map.
        if (document == null)
        {
            NewMap();
        }
    }

    /// <summary>
    /// Handles view navigation (pointer pan, two-finger pan and direction-button scrolling), then
    /// binds the document stats into the status bar.
    /// </summary>
    public override void OnActivityChanged(bool active)
    {
        IPlayerStats input = GameEngine.Instance.GameSurface;

        // Pan keeps the origin saved at press time and adds the whole drag vector in screen space,
        // so the result does not drift. For example, origin (10, 20) with a drag from (100, 100)
        // to (130, 90) gives (40, 10). Releasing the pointer clears the pan.
        if (panStart.HasValue)
        {
            TouchState touch = input.GetItemIcon(1u);
            if (touch.IsDown)
            {
                touch = overlay.ToScreen(touch, false);
                overlay.SetOrigin(panStart.Value.X + touch.EndX - touch.StartX, panStart.Value.Y + touch.EndY - touch.StartY);
            }
            else
            {
                panStart = null;
            }
        }

        // Two-finger pan moves the view by how far the midpoint of both touches has travelled
        // since they started. That offset is applied to the origin saved in OnTouchStarted, and
        // both touches must still be active.
        if (pinchStart.HasValue && input.IsUnlocked(0u) && input.IsUnlocked(1u))
        {
            TouchState first = overlay.ToScreen(input.GetSecondaryTouch(0u), false);
            TouchState second = overlay.ToScreen(input.GetSecondaryTouch(1u), false);
            Vector current = Midpoint(new Vector(first.EndX, first.EndY), new Vector(second.EndX, second.EndY));
            Vector start = Midpoint(new Vector(first.StartX, first.StartY), new Vector(second.StartX, second.StartY));
            overlay.SetOrigin(pinchStart.Value.X + current.X - start.X, pinchStart.Value.Y + current.Y - start.Y);
        }

        // Each held direction button shifts the view 5 units per call, and opposite buttons cancel
        // out.
        if (input.IsButtonDown(ButtonCode.Left))
            overlay.Translate(-5f, 0f);
        if (input.IsButtonDown(ButtonCode.Right))
            overlay.Translate(5f, 0f);
        if (input.IsButtonDown(ButtonCode.Up))
            overlay.Translate(0f, -5f);
        if (input.IsButtonDown(ButtonCode.Down))
            overlay.Translate(0f, 5f);

        // Rebinds on every call, so the status panel follows documents replaced by NewMap or
        // OpenExistingMap.
        statusPanel.Bind(138u, document.Stats);
    }

    /// <summary>
    /// Computes from + (to - from) / 2; for example, (0, 0) and (4, 2) give (2, 1).
    /// </summary>
    Vector Midpoint(Vector from, Vector to)
    {
        Vector half = Vector.Subtract(to, from);
        half.Scale(0.5f);
        return Vector.Add(from, half);
    }

    public override void OnFrameEnd()
    {
    }

    public override void DrawContent(ISpriteBatch batch)
    {
        // While a transition is under way, the previous screen is drawn and covered by black at
        // the transition fraction; otherwise the canvas is cleared to black.
        if (TransitionPercent != 100f && BackgroundScreen != null)
        {
            BackgroundScreen.Render(batch);
            batch.Submit(new Rgba(0f, 0f, 0f, TransitionFraction));
        }
        else
        {
            batch.Submit(new Rgb(0, 0, 0));
        }

        // Three passes share one sprite batch: grid, then mesh, then document. End flushes each
        // pass into the frame batch before the next Begin.
        spriteBatch.Begin(7u, Alignment.Center);
        overlay.DrawGrid(spriteBatch);
        spriteBatch.End(batch);

        // The pose scales by the document scale and then shifts by the negated overlay origin, so
        // the mesh pans with the view.
        Pose pose = new Pose();
        pose.SetIdentity();
        pose.Scale(document.Scale);
        pose.Translate(-overlay.OriginX, -overlay.OriginY, 0f);
        ratMesh.Transform = pose;
        ratMesh.Update();

        spriteBatch.Begin(5u, Alignment.Center);
        ratMesh.Draw(spriteBatch, 1f);
        spriteBatch.End(batch);

        spriteBatch.Begin(6u, Alignment.Center);
        document.Draw(overlay, spriteBatch, batch, true);
        spriteBatch.End(batch);

        // The title band is half a line high at the top and the file name takes a full line below
        // it. For a 600-high area the line is 48, the title 24, and the name starts 24 below the
        // top.
        IBounds bounds = batch.Bounds;
        float lineHeight = bounds.Height * 0.08f;
        float titleHeight = lineHeight * 0.5f;
        batch.DrawWrappedText(2u, titleHeight * 0.8f, bounds.Left, bounds.Top, bounds.Width, titleHeight, titleText, SpriteFlags.MiddleCenter, Alignment.None, new Rgba(0, 255, 255, 192), false, null);

        // The file name is orange while the document has unsaved changes and green otherwise.
        Rgba nameColor = new Rgba(255, 128, 0);
        if (!document.IsModified)
            nameColor = new Rgba(0, 255, 0);
        batch.DrawWrappedText(2u, lineHeight * 0.8f, bounds.Left, bounds.Top + titleHeight, bounds.Width, lineHeight, fileName, SpriteFlags.MiddleCenter, Alignment.None, nameColor, false, null);
    }

    public override void OnPostRender(ISpriteBatch batch, bool begun)
    {
        // Previews and the pointer label are drawn only while the screen is up and not leaving.
        // The touch preview is skipped during a two-finger pan.
        if (IsShown && !IsLeaving)
        {
            overlay.AnchorSegment = new Vector(0f, 0f);

            IPlayerStats input = GameEngine.Instance.GameSurface;
            if (input.IsUnlocked(0u) && !pinchStart.HasValue)
                DrawToolPreview(batch, input.GetSecondaryTouch(0u));
            if (input.HasItem(0u))
                DrawToolPreview(batch, input.GetItemIcon(0u));

            // Begins the batch only if the caller has not already begun it.
            if (!begun)
                batch.Begin();

            ToolbarIcons.IDrawableElement tool = firstCategory.SelectedSibling as ToolbarIcons.IDrawableElement;
            if (tool != null && GameEngine.Instance.GameSurface.IsAlive)
                tool.DrawLabel(overlay, batch, GameEngine.Instance.GameSurface.PointerX, GameEngine.Instance.GameSurface.PointerY);
        }

        if (showHelp)
            DrawHelp(batch);
    }

    /// <summary>
    /// Dims the canvas between both panels. It then labels selected radio tools to the right of the
    /// tool panel, puts labels for other tool panel controls right-aligned at the panel's own x,
    /// and places action button labels in a 250-wide box to their left.
    /// </summary>
    void DrawHelp(ISpriteBatch batch)
    {
        Rgba labelColor = new Rgba(128, 255, 255, 255);

        batch.DrawGrid(toolPanel.ComputedX + toolPanel.Width, batch.Bounds.Top, batch.Bounds.Width - toolPanel.Width - actionPanel.Width, batch.Bounds.Height, Alignment.None, new Rgba(16, 16, 16, 192), new Rgba(8, 8, 8, 160), new Rgba(8, 8, 8, 160), new Rgba(0, 0, 0, 128));

        for (uint i = 0u; i < ((IWidget)toolPanel).ChildCount; i++)
        {
            ControlBase control = toolPanel.GetItem(i) as ControlBase;
            if (control == null || !control.IsVisible)
                continue;

            RadioButton radio = control as RadioButton;
            if (radio != null)
            {
                if (radio.IsSelected)
                    batch.DrawWrapped(2u, 5f, toolPanel.ComputedX + toolPanel.Width + control.Width * 0.25f, control.ScreenY, control.Width, control.Height, control.LabelId, SpriteFlags.TopLeft, Alignment.None, labelColor, null);
            }
            else
            {
                batch.DrawWrapped(2u, 5f, toolPanel.ComputedX, control.ScreenY, control.Width, control.Height, control.LabelId, SpriteFlags.MiddleRight, Alignment.None, labelColor, null);
            }
        }

        for (uint i = 0u; i < ((IWidget)actionPanel).ChildCount; i++)
        {
            ControlBase button = actionPanel.GetItem(i) as ControlBase;
            if (button != null && button.IsVisible)
                batch.DrawWrapped(2u, 5f, button.ScreenX - 250f - button.Width * 0.25f, button.ScreenY, 250f, button.Height, button.LabelId, SpriteFlags.BottomRight, Alignment.None, labelColor, null);
        }

        batch.DrawWrapped(2u, 4f, batch.Bounds.Width, batch.Bounds.Top + batch.Bounds.Height * 0.1f, batch.Bounds.Width * 0.25f, batch.Bounds.Height, 137u, SpriteFlags.None, Alignment.None, labelColor, null);
    }

    /// <summary>
    /// Dispatches a pressed widget by identity; each field holds its own control instance, so one
    /// press matches one branch.
    /// </summary>
    public override void OnEngaged(Widget sender)
    {
        if (sender == exitButton)
            RequestExit();
        if (sender == newButton)
            RequestNew();
        if (sender == openButton)
            RequestOpen();
        if (sender == saveButton)
            Save();
        if (sender == saveAsButton)
            SaveAs();
        if (sender == playButton)
            PlayTest();
        if (sender == undoButton)
            document.Undo();
        if (sender == redoButton)
            document.Redo();
        if (sender == badgeTool)
            document.SelectAll();
        if (sender == readoutButton)
            document.DeleteSelected();
        if (sender == helpButton)
            showHelp = !showHelp;
    }

    /// <summary>
    /// Runs the deferred action for whichever confirmation prompt produced the result; errorPrompt
    /// has no follow-up.
    /// </summary>
    public override void OnDialogResult(Binding sender)
    {
        if (sender == exitPrompt)
            Exit();
        if (sender == newPrompt)
            NewMap();
        if (sender == openPrompt)
            ShowOpenDialog();
    }

    public override void OnKeyDown(ButtonCode button)
    {
    }

    /// <summary>
    /// The Back key goes through RequestExit, so unsaved changes still prompt.
    /// </summary>
    public override void OnKeyUp(ButtonCode button)
    {
        if (button == ButtonCode.Back)
            RequestExit();
    }

    public override void OnPointerDown(uint button, TouchState state)
    {
        // Pressing the secondary pointer starts a drag pan by saving the current overlay origin.
        if (button == 1u)
        {
            state = overlay.ToScreen(state, false);
            panStart = new Vector(overlay.OriginX, overlay.OriginY);
        }
    }

    public override void OnPointerUp(uint button, TouchState state)
    {
        if (button == 1u && panStart.HasValue)
            panStart = null;
    }

    public override void OnTouchStarted(uint button, TouchState state)
    {
        IPlayerStats input = GameEngine.Instance.GameSurface;
        // A pinch starts only when the second touch begins while the first touch is active and its
        // Timestamp is 250 or less.
        if (button == 1u && input.IsUnlocked(0u) && input.GetSecondaryTouch(0u).Timestamp <= 250L)
            pinchStart = new Vector(overlay.OriginX, overlay.OriginY);
    }

    public override void OnTouchEnded(uint button, TouchState state)
    {
        // Lifting either finger of a pinch ends it and returns early, so the end of a pan never
        // places a tool; only a plain end of touch 0 does.
        if (pinchStart.HasValue && (button == 0u || button == 1u))
        {
            GameEngine.Instance.GameSurface.Save();
            pinchStart = null;
            return;
        }

        if (button == 0u)
            PlaceTool(state);
    }

    /// <summary>
    /// Asks before leaving only when there are unsaved changes; the prompt's result leads to Exit
    /// through OnDialogResult.
    /// </summary>
    void RequestExit()
    {
        if (document.IsModified)
        {
            exitPrompt.ShowConfirm(this, 97u, 0u, 1u);
            return;
        }
        Exit();
    }

    void Exit()
    {
        TransitionTo(ComponentHub.Instance.ResultsScreen, DefaultFadeSpeed, 100f, false);
    }

    /// <summary>
    /// Skips previews whose start or end lies over a panel, then lets the selected tool draw its
    /// action against the document.
    /// </summary>
    void DrawToolPreview(ISpriteBatch batch, TouchState state)
    {
        if (IsOverPanel(state))
            return;

        ToolbarIcons.IDrawableElement tool = firstCategory.SelectedSibling as ToolbarIcons.IDrawableElement;
        if (tool != null)
            tool.DrawWithAction(overlay, batch, document, state);
    }

    /// <summary>
    /// Placement is refused over panels and while the status panel reports invalid content (message
    /// 106). Otherwise the selected tool creates its action in the document.
    /// </summary>
    void PlaceTool(TouchState state)
    {
        if (IsOverPanel(state))
            return;

        if (!statusPanel.AllValid)
        {
            errorPrompt.ShowMessage(this, 106u, 0u);
            return;
        }

        ToolbarIcons.IDrawableElement tool = firstCategory.SelectedSibling as ToolbarIcons.IDrawableElement;
        if (tool != null)
            tool.CreateAction(overlay, document, state);
    }

    bool IsOverPanel(TouchState state)
    {
        // Both ends are tested, so a drag that starts or ends on a panel is not treated as canvas
        // input.
        return HitTest(state.EndX, state.EndY) || HitTest(state.StartX, state.StartY);
    }

    /// <summary>
    /// With unsaved changes this prompts first, using message 98 for a never-saved map and 99 for a
    /// named one; the answer reaches NewMap through OnDialogResult.
    /// </summary>
    void RequestNew()
    {
        if (document.IsModified)
        {
            uint messageId = fileName.ToString() == StringTable.Get(2948) ? 98u : 99u;
            newPrompt.ShowConfirm(this, messageId, 2u, 3u);
            return;
        }
        NewMap();
    }

    /// <summary>
    /// Replaces the document and overlay outright, discarding the previous map and view, and
    /// restores the unsaved-name marker. It never prompts; callers check for unsaved changes first.
    /// </summary>
    void NewMap()
    {
        document = new DocumentHost();
        overlay = new ResultsOverlay(false);
        fileName.Length = 0;
        fileName.Append(StringTable.Get(2948));
    }

    void RequestOpen()
    {
        if (document.IsModified)
        {
            uint messageId = fileName.ToString() == StringTable.Get(2948) ? 98u : 99u;
            openPrompt.ShowConfirm(this, messageId, 2u, 3u);
            return;
        }
        ShowOpenDialog();
    }

    void ShowOpenDialog()
    {
        TransitionTo(loadDialog, PressScale, 100f, false);
    }

    /// <summary>
    /// Invalid content blocks saving, and a never-saved map is sent to the save dialog. Otherwise
    /// the map is written under the current name, and any exception message is shown in errorPrompt
    /// instead of propagating.
    /// </summary>
    void Save()
    {
        if (!statusPanel.AllValid)
        {
            errorPrompt.ShowMessage(this, 105u, 0u);
            return;
        }

        if (fileName.ToString() == StringTable.Get(2948))
        {
            SaveAs();
            return;
        }

        try
        {
            document.SaveTo(Map, fileName.ToString());
        }
        catch (Exception ex)
        {
            errorPrompt.ShowText(this, new StringBuilder(ex.Message), 0u);
        }
    }

    void SaveAs()
    {
        if (!statusPanel.AllValid)
        {
            errorPrompt.ShowMessage(this, 105u, 0u);
            return;
        }
        TransitionTo(saveDialog, PressScale, 100f, false);
    }

    /// <summary>
    /// Play testing needs a named, unmodified map because the level is started by file name.
    /// </summary>
    void PlayTest()
    {
        if (fileName.ToString() == StringTable.Get(2948) || document.IsModified)
        {
            errorPrompt.ShowMessage(this, 104u, 0u);
            return;
        }

        GameSession.Instance.StartLevel(true, levelId, fileName.ToString(), "");
        TransitionTo(ComponentHub.Instance.StartStopScreen, 0.5f, 100f, false);
    }

    /// <summary>
    /// Loads the new document first, so an exception from the constructor leaves the current map
    /// and name untouched. NewMap then resets the overlay and name before the loaded document
    /// replaces the fresh one.
    /// </summary>
    public void OpenExistingMap(string name)
    {
        DocumentHost opened = new DocumentHost(levelId, name, false);
        NewMap();
        fileName.Length = 0;
        fileName.Append(name);
        document = opened;
    }

    /// <summary>
    /// Sets the name before saving; exceptions from SaveTo propagate to the calling dialog.
    /// </summary>
    public void SaveExistingMap(string name)
    {
        fileName.Length = 0;
        fileName.Append(name);
        document.SaveTo(levelId, name);
    }
}
