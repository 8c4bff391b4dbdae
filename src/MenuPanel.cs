/*
 * A drop-down debug console drawn over the previous screen, with a command line, three buttons and
 * a scrolling view of the logger buffer. Commands are MenuItem entries registered in the
 * constructor, with custom items appended last; ProcessCommand offers a line to each in order
 * until one accepts it. OnActivityChanged lays out the widgets and applies drag and arrow
 * scrolling, and DrawContent clamps scrollOffset to the measured log height before drawing.
 * Initialize must run before either of those, since both read the widgets it creates.
 */
using System;
using System.Collections.Generic;
using System.Xml;

class MenuPanel : UiScreen {

    public const float PanelRatio = 0.35f;
    uint                           appearanceCombo;
    float                          panelWidthPercentage;
    float                          panelHeightPercentage;
    List<MenuItem>           commands = new List<MenuItem>();

    RootPanel                      rootPanel;
    ScrollHandle                 commandLine;
    TextButton                     logButton;
    TextButton                     helpButton;
    TextButton                     cancelButton;
    /// <summary>
    /// Vertical shift of the log text in pixels, added to its draw position; DrawContent clamps it
    /// to 0 through the text height minus the visible height.
    /// </summary>
    float                          scrollOffset = 0f;
    /// <summary>
    /// Scroll offset captured when a primary pointer drag began; null means no drag is tracked.
    /// </summary>
    float?                         dragStartOffset;
    uint                           dragPointerIndex;
    /// <summary>
    /// Same role as dragStartOffset for a touch started through OnTouchStarted, which is read as
    /// secondary touch 0.
    /// </summary>
    float?                         secondDragStartOffset;

    /// <summary>
    /// Shares of screen height for the whole console with touch controls on or off;
    /// ConsoleContentHeight subtracts the command row from them.
    /// </summary>
    const float                    ExtendedHeightRatio = 0.75f;
    const float                    StandardHeightRatio = 0.35f;
    const string                   HelpCommandName = "HELP";

#region Properties
    public override bool IsTransparent {
        get { return true; }
    }
#endregion

    /// <summary>
    /// ProcessCommand tries the items in list order and stops at the first that runs, so every
    /// built-in is tried before any custom item.
    /// </summary>
    public MenuPanel(uint configAppearanceCombo, float panelWidthPercentage, float panelHeightPercentage, List<MenuItem> customCommands) {
        appearanceCombo = configAppearanceCombo;
        this.panelWidthPercentage = panelWidthPercentage;
        this.panelHeightPercentage = panelHeightPercentage;

        commands.Add( new MenuItem( new string[] { "help" }, "Print available commands", new MenuItem.Command(CmdHelp), false ) );
        commands.Add( new MenuItem( new string[] { "dl" }, "Dump log", new MenuItem.Command(CmdDumpLog), false ) );
        commands.Add( new MenuItem( new string[] { "achievements" }, "View achievements", new MenuItem.CommandWithArgs(CmdPassThrough), true ) );
        commands.Add( new MenuItem( new string[] { "characters" }, "View characters", new MenuItem.CommandWithArgs(CmdPassThrough), true ) );
        commands.Add( new MenuItem( new string[] { "edit", "config" }, "Edit configuration", new MenuItem.CommandWithArgs(CmdEditConfig), false ) );
        commands.Add( new MenuItem( new string[] { "edit", "levels" }, "Edit levels", new MenuItem.CommandWithArgs(CmdEditLevels), false ) );
        commands.Add( new MenuItem( new string[] { "edit", "powerups" }, "Edit powerups", new MenuItem.CommandWithArgs(CmdEditPowerups), false ) );
        commands.Add( new MenuItem( new string[] { "edit", "timetricks" }, "Edit time tricks", new MenuItem.CommandWithArgs(CmdEditTimeTricks), false ) );
        commands.Add( new MenuItem( new string[] { "list", "achievements" }, "List all achievement parameters", new MenuItem.Command(CmdListAchievements), false ) );
        commands.Add( new MenuItem( new string[] { "list", "levels" }, "List all level parameters", new MenuItem.Command(CmdListLevels), false ) );
        commands.Add( new MenuItem( new string[] { "list", "powerups" }, "List all powerup parameters", new MenuItem.Command(CmdListPowerups), false ) );
        commands.Add( new MenuItem( new string[] { "list", "fonts" }, "List all fonts", new MenuItem.Command(CmdListFonts), false ) );
        commands.Add( new MenuItem( new string[] { "list", "music" }, "List all background music function calls", new MenuItem.Command(CmdListMusic), false ) );
        commands.Add( new MenuItem( new string[] { "ld", "dom" }, "List display object model", new MenuItem.Command(CmdListDom), false ) );
        commands.Add( new MenuItem( new string[] { "ld", "timetricks" }, "List assembly details", new MenuItem.Command(CmdListAssembly), false ) );
        // The car entry is registered only with touch controls on, so help lists it only then.
        if( GameEngine.Instance.Settings.TouchControls ) {
            commands.Add( new MenuItem( new string[] { "dead", "car" }, "Car Dead state", new MenuItem.Command(CmdCarDead), false ) );
        }
        commands.Add( new MenuItem( new string[] { "dead", "rat" }, "Rat Dead state", new MenuItem.Command(CmdRatDead), false ) );
        // customCommands must not be null, or foreach throws.
        foreach( MenuItem thisItem in customCommands ) {
            commands.Add( thisItem );
        }
    }

#region Construction
    /// <summary>
    /// Widgets start with zero size from their base constructors and stay that way until
    /// OnActivityChanged lays them out.
    /// </summary>
    public override void Initialize() {
        rootPanel = new RootPanel();

        commandLine = new ScrollHandle(appearanceCombo);

        logButton = new TextButton(appearanceCombo, "Log Enabled", new Rgb(0.25f, 1.00f, 0.25f));
        helpButton = new TextButton(appearanceCombo, "Configure view to exit console command entry mode", new Rgb(0.25f, 0.65f, 1.00f));
        cancelButton = new TextButton(appearanceCombo, "Cancel", new Rgb(1.00f, 0.25f, 0.00f));

        // The command line accepts the box's full character set, up to 80 characters per command.
        commandLine.AllowedCharacters = commandLine.CharacterSet;
        commandLine.MaxLength = 80;

        rootPanel.AddItem(commandLine);
        rootPanel.AddItem(logButton);
        rootPanel.AddItem(helpButton);
        rootPanel.AddItem(cancelButton);

        AddPanel( rootPanel );

    }

    /// <summary>
    /// Each refresh puts focus back on the command line and resets the log scroll to zero.
    /// </summary>
    public override void Refresh() {
        SetFocus(commandLine);
        scrollOffset = 0f;
    }
#endregion

    /// <summary>
    /// Lays out one row from right to left: cancel at the right edge, then help, then log, each a
    /// square of side childHeight, with the command line filling the rest. The row height is screen
    /// height times panelWidthPercentage percent. Example: bounds 1000x600 at 10 percent give a
    /// 60-pixel row, padding 6 and side 48, so cancel sits at x=946, help at 892, log at 838, and
    /// the command line starts at 6 with width 826.
    /// </summary>
    public override void OnActivityChanged(bool requestPostGeometryUpdate) {
        float visibleWidth = GameEngine.Instance.Game.Bounds.Width;
        float thePanelHeight = GameEngine.Instance.Game.Bounds.Height * panelWidthPercentage * 0.01f;
        float widthPadding = thePanelHeight * 0.1f;
        float childHeightPadding = thePanelHeight * 0.1f;
        float childHeight = thePanelHeight - widthPadding * 2f;
        
        rootPanel.Height = thePanelHeight;
        
        cancelButton.X = visibleWidth - childHeight - widthPadding;
        LayoutChild(cancelButton, widthPadding, childHeight);
        
        helpButton.X = cancelButton.X - childHeight - childHeightPadding;
        LayoutChild(helpButton, widthPadding, childHeight);
        
        logButton.X = helpButton.X - childHeight - childHeightPadding;
        LayoutChild(logButton, widthPadding, childHeight);

        commandLine.X = widthPadding;
        // LayoutChild makes the command line square too, so its width has to be set after that
        // call.
        LayoutChild(commandLine, widthPadding, childHeight );
        commandLine.Width = logButton.X - widthPadding - childHeightPadding;

        // When a post-geometry update is requested, drags are not applied during this pass.
        UpdateScrolling(requestPostGeometryUpdate);
    }

    /// <summary>
    /// Forcing width to equal height is what makes the buttons square.
    /// </summary>
    void LayoutChild(Widget child, float verticalPadding, float height) {
        child.Y = verticalPadding;
        child.Height = height;
        child.Width = height;
    }

#region Rendering
    /// <summary>
    /// Draws the previous screen first so the console lies over it. Then it draws a dark band
    /// covering the command row and the log area, a faint white strip below that, and the clipped,
    /// scrolled log text. The log part of the band is scaled by the tweened transition fraction, so
    /// the console slides open as it transitions in.
    /// </summary>
    public override void DrawContent(ISpriteBatch batcher) {
        Rgba bottomBorderColour = new Rgba(0f,0f,0f, TransitionFraction);
        Rgba topBorderColour = new Rgba(0f,0f,0f, TransitionFraction * 0.75f);
        Rgba shortBar = new Rgba(1f,1f,1f, TransitionFraction * 0.125f);
        Rgba shortBarEmptied = new Rgba(1f,1f,1f, TransitionFraction * 0.0f);

        if( PreviousScreen != null ) {
            PreviousScreen.OnDraw(batcher);
        }

        // Used as the log text size: 720 high at 5 percent gives 36, and the strip below the band
        // is half that, 18.
        float panelContentWidth = batcher.Bounds.Height * (panelHeightPercentage * 0.01f);
        float panelContentHPos = batcher.Bounds.Left;
        float panelContentVPos = rootPanel.ComputedY + rootPanel.Height;
        // panelContentHeight holds the screen width and serves as the clip and wrap width below.
        float panelContentHeight = batcher.Bounds.Width;
        float barheight = ConsoleContentHeight;
        barheight *= BonusMeter.Tween(TransitionFraction, BonusMeter.TweenMode.ZERO_TO_ONE);
        // border
        batcher.DrawGrid(batcher.Bounds.Left, batcher.Bounds.Top, batcher.Bounds.Width, rootPanel.Height + barheight, Alignment.TopLeft, bottomBorderColour, bottomBorderColour, topBorderColour, topBorderColour);
        // panel content
        batcher.DrawGrid(batcher.Bounds.Left, batcher.Bounds.Top+rootPanel.Height + barheight, batcher.Bounds.Width, panelContentWidth*0.5f, Alignment.TopLeft, shortBar, shortBar, shortBarEmptied, shortBarEmptied);

        // The largest offset is the wrapped log height minus the visible height; 500 pixels of
        // text in a 200-pixel area allows 0 to 300. For shorter text pcHeight is negative, and the
        // second check lifts the offset back to 0.
        float pcHeight = batcher.MeasureTextWidth(appearanceCombo, panelContentWidth, Logger.Instance.Buffer ) - barheight;
        if( scrollOffset > pcHeight )
            scrollOffset = pcHeight;
        if( scrollOffset < 0f )
            scrollOffset = 0f;
        // The clip keeps scrolled text out of the command row and off the area below the band.
        batcher.SetClip(panelContentHPos, panelContentVPos, panelContentHeight, barheight);
        batcher.DrawWrappedText( appearanceCombo, panelContentWidth, panelContentHPos, panelContentVPos + scrollOffset, panelContentHeight, barheight, Logger.Instance.Buffer, SpriteFlags.BottomLeft, Alignment.TopLeft, new Rgba( 1.0f, 1.0f, 1.0f, TransitionFraction), false, null );
        batcher.Flush();
    }
    
    public override void OnPostRender(ISpriteBatch batcher, bool protrude) {
        if( PreviousScreen != null &&  !IsLeaving && !protrude) {
            batcher.Begin();
        }
    }
#endregion

#region Unused methods
    public override void OnFrameEnd() {
    }

    protected override void ReleaseFocus() {}

#endregion

#region Events
    /// <summary>
    /// The command line and the log button both submit the typed text, help runs the help command
    /// and cancel closes the console.
    /// </summary>
    public override void OnEngaged(Widget component) {
        if( component == commandLine || component == logButton /* enter command line*/) {
#region command line processing
            // reset view offset
            scrollOffset = 0f;
            
            // process command
            ProcessCommand( commandLine.Text );
            commandLine.SetText("");        // clear command line field
#endregion
        }else if( component == helpButton /* help */ ) {
            ProcessCommand( "help" );      // list all commands
        }else if( component == cancelButton /* cancel */ ) {
            ShowHelp();
        }
    }

    /// <summary>
    /// Empty input only prints a hint. Otherwise each item is offered the line in registration
    /// order until one TryRun accepts it. An unmatched "foo" logs a warning that echoes "FOO".
    /// </summary>
    void ProcessCommand(string line) {
        if (line != "") {
            foreach (MenuItem test in commands) {
                if (test.TryRun(line))
                    return;
            }
            Logger.Instance.LogWarning("");
            Logger.Instance.LogWarning("Unrecognised Command: " + line.ToUpper());
            Logger.Instance.WriteBlankLine();
            Logger.Instance.LogWarning("Type help or <enter> for a list of commands.");
        } else {
            Logger.Instance.LogWarning("");
            Logger.Instance.LogWarning("Type a command and press enter.");
        }
    }

    /// <summary>
    /// Closes the console by transitioning back to the previous screen; ClearFocus and the two
    /// dead-state commands call this as well.
    /// </summary>
    public void ShowHelp() {
        TransitionTo( PreviousScreen, PanelRatio, 0f, true);
    }
#endregion

#region Callbacks
    /// <summary>
    /// Each page key moves the log by three quarters of the visible log height; DrawContent clamps
    /// the result when it next draws.
    /// </summary>
    public override void OnKeyDown(ButtonCode key) {
        if (key == ButtonCode.PageUp) {
            scrollOffset += ConsoleContentHeight * 0.75f;
        }
        if (key == ButtonCode.PageDown) {
            scrollOffset -= ConsoleContentHeight * 0.75f;
        }
    }

    public override void ClearFocus() {
        ShowHelp();
    }
#endregion

#region touch
    /// <summary>
    /// A pointer for which HitTest reports a hit is not used for scrolling; otherwise a drag starts
    /// from the current offset and UpdateScrolling follows it.
    /// </summary>
    public override void OnPointerDown(uint pIdx, TouchState pDetails) {
        if (HitTest(pDetails.EndX, pDetails.EndY))
            return;
        
        // handle scrolling
        dragStartOffset = scrollOffset;
        dragPointerIndex = pIdx;
    }

    /// <summary>
    /// Same as OnPointerDown, but UpdateScrolling follows this drag through secondary touch 0.
    /// </summary>
    public override void OnTouchStarted(uint pIdx, TouchState pDetails) {
        if (HitTest(pDetails.EndX, pDetails.EndY))
            return;

        secondDragStartOffset = scrollOffset;
    }
#endregion

    /// <summary>
    /// A drag sets the offset from its start rather than adding to it: starting at 100 and moving
    /// from y=400 to y=340 gives 100 + 400 - 340 = 160, so dragging up raises the offset. Releasing
    /// the pointer clears the drag. A held arrow key moves the offset by half of ScrollSpeedBase on
    /// each call.
    /// </summary>
    void UpdateScrolling(bool consumeDrags) {
        
        IPlayerStats theTouchHandler = GameEngine.Instance.GameSurface;

        if( dragStartOffset != null && !consumeDrags ) {
            TouchState positionDetails = theTouchHandler.GetItemIcon(dragPointerIndex);
            if (positionDetails.IsDown) {
                scrollOffset = dragStartOffset.Value + positionDetails.StartY - positionDetails.EndY;
            } else {
                dragStartOffset = null;
            }
        }
        if( secondDragStartOffset != null && !consumeDrags ) {
            TouchState positionDetails = theTouchHandler.GetSecondaryTouch(0);
            if (positionDetails.IsDown) {
                scrollOffset = secondDragStartOffset.Value + positionDetails.StartY - positionDetails.EndY;
            } else {
                secondDragStartOffset = null;
            }
        }

        float scrollSpeed = ScrollSpeedBase * 0.5f;
        if (theTouchHandler.IsButtonDown(ButtonCode.UpArrow)) {
            scrollOffset += scrollSpeed;
        }
        if (theTouchHandler.IsButtonDown(ButtonCode.DownArrow)) {
            scrollOffset -= scrollSpeed;
        }
    }

    /// <summary>
    /// Screen height times panelHeightPercentage percent: 720 at 5 gives 36, so each call moves the
    /// offset by 18 while an arrow key is held.
    /// </summary>
    float ScrollSpeedBase {
        get { return GameEngine.Instance.Game.Bounds.Height * (panelHeightPercentage * 0.01f); }
    }
    
    /// <summary>
    /// Visible log height, found by taking the console's share of the screen and subtracting the
    /// command row. With a 720-pixel screen and a 60-pixel row, that gives 720*0.35-60 = 192
    /// without touch controls and 720*0.75-60 = 480 with them.
    /// </summary>
    float ConsoleContentHeight {
        get {
            if( GameEngine.Instance.Settings.TouchControls)
                return GameEngine.Instance.Game.Bounds.Height * ExtendedHeightRatio - rootPanel.Height;

            return GameEngine.Instance.Game.Bounds.Height * StandardHeightRatio - rootPanel.Height;
        }
    }

#region Commands

    /// <summary>
    /// Lists every registered command, custom ones included, as name, a tab, then description.
    /// </summary>
    void CmdHelp() {
#region help
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Available Console Commands:");
        foreach (MenuItem thisCommand in commands) {
            Logger.Instance.LogWarning(thisCommand.Name + "\t" + thisCommand.Description );
        }
#endregion
    }

    void CmdDumpLog() {
#region dump log
        GameEngine.Instance.Resume();
#endregion
    }

    /// <summary>
    /// Logs the matched tokens joined by tabs after a blank line.
    /// </summary>
    void CmdPassThrough(string[] tokens) {
#region view achievements & characters - pass through
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Command: " + String.Join("\t", tokens));
#endregion
    }

    /// <summary>
    /// Sends the current log buffer wrapped in one ct element as an XML fragment, under the
    /// tab-joined tokens as the name. The confirmation is logged only when SendData returns true.
    /// </summary>
    void CmdEditConfig(string[] tokens) {
#region edit config
        string theCmd = String.Join("\t", tokens);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        XmlWriter writer = CreateFragmentWriter( sb );
        writer.WriteElementString("ct", Logger.Instance.Buffer.ToString() );
        // Closing flushes the writer's buffered output into sb before it is read.
        writer.Close();
        if( GameEngine.Instance.Network.SendData( theCmd, sb.ToString() ) ) {
            Logger.Instance.WriteBlankLine();
            Logger.Instance.LogWarning("Upload received.");
        }
#endregion
    }

    void CmdEditLevels(string[] tokens) {
#region edit levels
        string theCmd = String.Join("\t", tokens);
        // The payload is the build name, the default XmlWriterSettings newline and the assembly
        // details; after a successful send, the message depends on whether profiles are open.
        if( GameEngine.Instance.Network.SendData(theCmd, GameEngine.Instance.BuildName + new XmlWriterSettings().NewLineChars + Services.Debugger.AssemblyDetails) ) {
            if( GameEngine.Instance.Profiles.IsOpen) {
                Logger.Instance.WriteBlankLine();
                Logger.Instance.LogWarning("Level logic reset & restart.");
            } else {
                Logger.Instance.WriteBlankLine();
                Logger.Instance.LogWarning("New levels logic in use");
            }
        }
#endregion
    }

    void CmdEditTimeTricks(string[] tokens) {
#region edit timetricks
        string theCmd = String.Join("\t", tokens);
        if( GameEngine.Instance.Network.SendData( theCmd, TimeTricksXml ) ) {
            Logger.Instance.WriteBlankLine();
            Logger.Instance.LogWarning("Empty <ettxml/>");
        }
#endregion
    }

    /// <summary>
    /// Builds an indented ettxml fragment around the settings' assembly details with no XML
    /// declaration; Flush and Close run before sb is read so all output is present.
    /// </summary>
    string TimeTricksXml {
        get {
            XmlWriterSettings wSettings = new XmlWriterSettings();
            wSettings.OmitXmlDeclaration = true;
            wSettings.ConformanceLevel = ConformanceLevel.Fragment;
            wSettings.Indent = true;
            wSettings.IndentChars = "\t";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            XmlWriter newWriter = System.Xml.XmlWriter.Create(sb, wSettings);
            newWriter.WriteElementString("ettxml", GameEngine.Instance.Settings.AssemblyDetails );
            newWriter.Flush();
            newWriter.Close();
            return sb.ToString();
        }
    }

    /// <summary>
    /// Fragment conformance allows a lone element with no document root; the caller owns the
    /// returned writer and must close it before reading sb.
    /// </summary>
    XmlWriter CreateFragmentWriter( System.Text.StringBuilder sb ) {
        XmlWriterSettings wSettings = new XmlWriterSettings();
        wSettings.OmitXmlDeclaration = true;
        wSettings.ConformanceLevel = ConformanceLevel.Fragment;
        return XmlWriter.Create(sb, wSettings );
    }

    /// <summary>
    /// Logs a fixed message and makes no network call.
    /// </summary>
    void CmdEditPowerups(string[] tokens) {
#region Edit powerups
        string theCmd = String.Join("\t", tokens);
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Empty <pmxml/>");
#endregion
    }

    /// <summary>
    /// Prints a heading, then runs the level, powerup, font and music listings in that order.
    /// </summary>
    void CmdListAchievements() {
#region list achievements
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Achievements");
        CmdListLevels();
        CmdListPowerups();
        CmdListFonts();
        CmdListMusic();
#endregion
    }

    /// <summary>
    /// Logs one line per index below EffectCount: a count of 3 with only index 1 present gives
    /// false, true, false.
    /// </summary>
    void CmdListLevels() {
#region list levels
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Level Defs");

        IResourceRegistry theLevelDefs = GameEngine.Instance.PlatformHost;
        for( uint i = 0; i < theLevelDefs.EffectCount; ++i ) {
            if (theLevelDefs.Contains(i))
                Logger.Instance.LogWarning("\t" + i.ToString() + ".\ttrue");
            else
                Logger.Instance.LogWarning("\t" + i.ToString() + ".\tfalse or not described");
        }
#endregion
    }

    /// <summary>
    /// Same pattern as CmdListLevels, using SourceCount and HasMusicSource.
    /// </summary>
    void CmdListPowerups() {
#region list powerups
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Powerup Defs");
        
        IResourceRegistry thePowerupDefs = GameEngine.Instance.PlatformHost;
        for( uint i = 0; i < thePowerupDefs.SourceCount; i++ ) {
            if (thePowerupDefs.HasMusicSource(i))
                Logger.Instance.LogWarning("\t" + i.ToString() + ".\ttrue");
            else
                Logger.Instance.LogWarning("\t" + i.ToString() + ".\tfalse or not described");
        }
#endregion
    }

    /// <summary>
    /// For indices that IsVisited reports, the line shows that slot's Points value.
    /// </summary>
    void CmdListFonts() {
#region list fonts
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("\tfont\tPoints");
        GameRenderer theFonts = GameEngine.Instance.GameLoop;
        for( uint fontIndex = 0; fontIndex < theFonts.LayoutVersion; fontIndex++ ) {
            if (theFonts.IsVisited(fontIndex))
                Logger.Instance.LogWarning("\t" + fontIndex.ToString() + ".\t" + theFonts.GetSlot(fontIndex).Points );
            else
                Logger.Instance.LogWarning("\t" + fontIndex.ToString() + ".\tfalse or not described");
        }
#endregion
    }

    /// <summary>
    /// Walks the Cells sequence instead of a counted range, so only the indices it yields appear.
    /// </summary>
    void CmdListMusic() {
#region list music
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Music");
        IGridBuffer theMusicControl = GameEngine.Instance.Texts;
        foreach( uint i in theMusicControl.Cells ) {
            if (theMusicControl.IsOccupied(i)) {
                Logger.Instance.LogWarning("\t" + i.ToString() + "\ttrue");
            } else {
                Logger.Instance.LogWarning("\t" + i.ToString() + "\tfalse or not described");
            }
        }
#endregion
    }

    /// <summary>
    /// Logs the file-system and storage base paths under the labels shown.
    /// </summary>
    void CmdListDom() {
#region list display object model
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Display Object Model");
        Logger.Instance.LogWarning( "\tWindow width\t" + Services.FileSystem.BasePath );
        Logger.Instance.LogWarning( "\tWindow height\t" + Services.Storage.BasePath );
#endregion
    }

    void CmdListAssembly() {
#region list Assembly details
        Logger.Instance.WriteBlankLine();
        Logger.Instance.LogWarning("Assembly Details\t" + GameEngine.Instance.Settings.AssemblyDetails );
#endregion
    }

    /// <summary>
    /// Closes the console first, then asks the file system to create its root folder.
    /// </summary>
    void CmdCarDead() {
#region spoof - car dead
        ShowHelp();
        Services.FileSystem.CreateRootFolder();
#endregion
    }

    /// <summary>
    /// Same as CmdCarDead, but for storage.
    /// </summary>
    void CmdRatDead() {
#region spoof - rat dead
        ShowHelp();
        Services.Storage.CreateRootFolder();
#endregion
    }

#endregion
}
