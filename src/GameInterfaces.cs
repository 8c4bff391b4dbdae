/*
 * Declares the contracts and enumerations that the game code is written against; it holds no state
 * or logic of its own, so behaviour, call order and null handling all live in the classes that
 * implement these interfaces. The drawing contracts (IRenderContext, ISpriteBatch, IBounds) take
 * ids, positions and colours. Input arrives as ButtonCode values and touches through ITextPrinter
 * and IPlayerStats. IGameContext gathers the services as properties, and IGameSession ties
 * selection, drawing, ticking and saving to those services. Many enums give several names one
 * value, so comparisons and switch statements work on values, not names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

/// <summary>
/// Drawing goes to two kinds of target: members taking an IMeshWriter add to a mesh, while DrawBox,
/// DrawBoxOutline, DrawLabel, DrawMarker and DrawTitle take an ISpriteBatch, so a caller needs the
/// matching object for each.
/// </summary>
internal interface IRenderContext
{
    /// <summary>
    /// A call such as ToScreen(t) is compiled as ToScreen(t, false), because optional defaults are
    /// fixed at the call site.
    /// </summary>
    TouchState ToScreen(TouchState touch, bool clamp = false);
    float ScaleToPixels(float value);
    /// <summary>
    /// Both overloads take x and y by ref and may write results back, so the arguments must be
    /// assignable variables (locals, fields or array elements) and not properties.
    /// </summary>
    void Project(ref float x, ref float y);
    void Project(float scale, ref float x, ref float y);

    bool IsReady { get; }
    float OriginX { get; }
    float OriginY { get; }

    /// <summary>
    /// Overload resolution prefers the candidate that needs no defaults. So DrawRect(m, x, y, w, h,
    /// 0.5f) binds to this overload and 0.5 is the alpha, while DrawRect(m, x, y, w, h) binds to
    /// the next overload with depth 0 and alpha 1.
    /// </summary>
    void DrawRect(IMeshWriter mesh, float x, float y, float width, float height, float alpha);
    void DrawSprite(IMeshWriter mesh, uint spriteId, float x, float y, float width, float height, float depth);
    void DrawIcon(IMeshWriter mesh, uint iconId, float x, float y, float size);
    /// <summary>
    /// The sprite overloads differ only in their colours (none, one, or top and bottom), and each
    /// takes depth as its last float, whereas DrawSpriteAlpha takes alpha in that slot.
    /// </summary>
    void DrawSprite(IMeshWriter mesh, uint spriteId, float x, float y, float width, float height, float depth, Rgba colour);
    void DrawSprite(IMeshWriter mesh, uint spriteId, float x, float y, float width, float height, float depth, Rgba topColour, Rgba bottomColour);
    void DrawSpriteAlpha(IMeshWriter mesh, uint spriteId, float x, float y, float width, float height, float alpha, Rgba colour);
    void DrawIcon(IMeshWriter mesh, uint iconId, float x, float y, float size, Rgba colour);
    void DrawRect(IMeshWriter mesh, float x, float y, float width, float height, float depth = 0f, float alpha = 1f);
    /// <summary>
    /// The medal type is named with its full nested path, and showRibbon is true unless the caller
    /// passes false.
    /// </summary>
    void DrawMedal(IMeshWriter mesh, float x, float y, float width, float height, float angle, float originX, float originY, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal medal, bool showRibbon = true);
    void DrawBanner(IMeshWriter mesh, float x, float y, float width, float height, float angle, float alpha, Rgba topColour, Rgba bottomColour);
    /// <summary>
    /// DrawCornerBox through DrawActorGrid share the leading x, y, width, height, angle, originX,
    /// originY sequence and take Rgb colours with no alpha; the pair form adds a second colour and
    /// a blend, and the grid form adds column and row counts.
    /// </summary>
    void DrawCornerBox(IMeshWriter mesh, float x, float y, float width, float height, float angle, float originX, float originY, Rgb colour, bool flip);
    void DrawActorFlipped(IMeshWriter mesh, float x, float y, float width, float height, float angle, float originX, float originY, Rgb colour, bool flipX, bool flipY);
    void DrawActorPair(IMeshWriter mesh, float x, float y, float width, float height, float angle, float originX, float originY, Rgb firstColour, Rgb secondColour, float blend, bool flip);
    void DrawActorGrid(IMeshWriter mesh, float x, float y, float width, float height, float angle, float originX, float originY, Rgb firstColour, Rgb secondColour, int columns, int rows, bool flipX, bool flipY);

    /// <summary>
    /// AnchorSegment is the only read-write property here; every other property on this interface
    /// is get-only.
    /// </summary>
    Vector AnchorSegment { get; set; }

    void DrawBox(ISpriteBatch batch, float x, float y, float width, float height, bool filled);
    void DrawBox(ISpriteBatch batch, float x, float y, float width, float height, bool filled, float thickness, Rgba colour);
    void DrawBoxOutline(ISpriteBatch batch, float x, float y, float width, float height, bool filled, float thickness, Rgba colour);
    void DrawLabel(ISpriteBatch batch, float x, float y, bool centred, float scale, Rgba colour);
    /// <summary>
    /// DrawPointer writes to a mesh and DrawMarker to a sprite batch, yet both take the same
    /// ResultsOverlay.DisplayFlags.
    /// </summary>
    void DrawPointer(IMeshWriter mesh, float x, float y, float scale, ResultsOverlay.DisplayFlags flags, bool animate);
    void DrawMarker(ISpriteBatch batch, float scale, ResultsOverlay.DisplayFlags flags);
    void DrawTitle(ISpriteBatch batch, StringBuilder text, float scale);
}

internal interface ISceneObserver
{
    void OnEnter(Level level);
    void OnExit(Level level);
}

/// <summary>
/// default(LevelStatus) is Single because it has the value 0; the type is passed to
/// IGameSession.SetSelectionInRegion and TrySelectAt.
/// </summary>
internal enum LevelStatus
{
    Single = 0,
    Toggle = 1,
    On = 2,
    Off = 3,
}

/// <summary>
/// The default arguments are baked into each call site through this interface's declaration, so
/// changing a default here changes callers and not implementations.
/// </summary>
internal interface ISettingsReader
{
    string ReadString(string key, string defaultValue = "");
    int ReadInt(string key, int defaultValue = 0);
    float ReadFloat(string key, float defaultValue = 0f);
    bool ReadBool(string key, bool defaultValue = false);
}

internal interface ISettingsWriter
{
    void WriteString(string key, string value);
    void WriteFloat(string key, float value);
    void WriteBool(string key, bool value);
}

/// <summary>
/// Groups selection, drawing, per-frame Tick, interaction and saving. Draw takes an IMeshWriter
/// while DrawLabels and DrawSelection take an ISpriteBatch, each with the IRenderContext that
/// supplies the draw calls.
/// </summary>
internal interface IGameSession
{
    void ScaleAll(float factor);
    /// <summary>
    /// Region selection takes two corner Vectors and gives no result, while TrySelectAt takes a
    /// point and a radius and reports through its bool.
    /// </summary>
    void SetSelectionInRegion(Vector start, Vector end, LevelStatus status);
    bool TrySelectAt(Vector position, float radius, LevelStatus status);
    void SelectAll();

    uint SelectedCount { get; }

    /// <summary>
    /// The argument is passed by ref, not out, so the caller must initialise it first (for example
    /// to null), and the compiler does not force an implementation to assign it when it returns
    /// false.
    /// </summary>
    bool TryGetSelected(ref object selected);
    void ResetAll();
    bool IsSelectedAt(Vector position, float radius);
    /// <summary>
    /// Nothing is returned, so results reach the caller only through the two lists the caller
    /// supplies.
    /// </summary>
    void CollectActions(Vector position, ActionList addActions, ActionList removeActions);
    void BindRemoveHandlers(ActionList actions);
    bool ReplaceEntity(GameEntity oldEntity, GameEntity newEntity, ActionList actions);
    void Draw(IRenderContext context, IMeshWriter mesh, bool highlight);
    void DrawLabels(IRenderContext context, ISpriteBatch batch, bool highlight);
    void DrawSelection(IRenderContext context, ISpriteBatch batch);
    void Tick(float elapsed);
    void HandleInteraction(RatController rat, IMotionTracker motion);
    /// <summary>
    /// Takes both an ISettingsWriter and an XmlWriter, which is why System.Xml is imported.
    /// </summary>
    void WriteEntries(ISettingsWriter settings, XmlWriter writer);
    void Link(GameEntity entity);
    void Link(Segment segment);
    uint ComputeKeyChecksum();
}

/// <summary>
/// Zoom and follow are set through methods; only the follow state and the offsets can be read back,
/// all as get-only properties.
/// </summary>
internal interface ICameraRig
{
    void SetZoom(float zoom);
    void SetFollow(bool follow);

    bool IsFollowing { get; }
    float OffsetX { get; }
    float OffsetY { get; }
}

/// <summary>
/// The values 0 to 7 are contiguous and default(ActorState) is Idle. A cast such as (ActorState)8u
/// still compiles and gives a value that Enum.IsDefined rejects.
/// </summary>
internal enum ActorState : uint
{
    Idle = 0u,
    Run = 1u,
    Jump = 2u,
    Fall = 3u,
    Hit = 4u,
    Dead = 5u,
    Climb = 6u,
    Stunned = 7u,
}

internal enum VisualMode : uint
{
    Normal = 0u,
    Flipped = 1u,
}

internal enum SpawnSide : uint
{
    Left = 0u,
    Right = 1u,
    Top = 2u,
    Bottom = 3u,
}

/// <summary>
/// The six phases run 0 to 5, and a new field of this type starts as Grounded.
/// </summary>
internal enum JumpPhase : uint
{
    Grounded = 0u,
    Rising = 1u,
    Peak = 2u,
    Falling = 3u,
    Landing = 4u,
    Airborne = 5u,
}

/// <summary>
/// There are 204 members and each value equals its suffix, so (TileKind)57u == TileKind.Tile57 and
/// the cast back gives 57. Any number above 203 casts without error but names no member.
/// </summary>
internal enum TileKind : uint
{
    Tile0 = 0u,
    Tile1 = 1u,
    Tile2 = 2u,
    Tile3 = 3u,
    Tile4 = 4u,
    Tile5 = 5u,
    Tile6 = 6u,
    Tile7 = 7u,
    Tile8 = 8u,
    Tile9 = 9u,
    Tile10 = 10u,
    Tile11 = 11u,
    Tile12 = 12u,
    Tile13 = 13u,
    Tile14 = 14u,
    Tile15 = 15u,
    Tile16 = 16u,
    Tile17 = 17u,
    Tile18 = 18u,
    Tile19 = 19u,
    Tile20 = 20u,
    Tile21 = 21u,
    Tile22 = 22u,
    Tile23 = 23u,
    Tile24 = 24u,
    Tile25 = 25u,
    Tile26 = 26u,
    Tile27 = 27u,
    Tile28 = 28u,
    Tile29 = 29u,
    Tile30 = 30u,
    Tile31 = 31u,
    Tile32 = 32u,
    Tile33 = 33u,
    Tile34 = 34u,
    Tile35 = 35u,
    Tile36 = 36u,
    Tile37 = 37u,
    Tile38 = 38u,
    Tile39 = 39u,
    Tile40 = 40u,
    Tile41 = 41u,
    Tile42 = 42u,
    Tile43 = 43u,
    Tile44 = 44u,
    Tile45 = 45u,
    Tile46 = 46u,
    Tile47 = 47u,
    Tile48 = 48u,
    Tile49 = 49u,
    Tile50 = 50u,
    Tile51 = 51u,
    Tile52 = 52u,
    Tile53 = 53u,
    Tile54 = 54u,
    Tile55 = 55u,
    Tile56 = 56u,
    Tile57 = 57u,
    Tile58 = 58u,
    Tile59 = 59u,
    Tile60 = 60u,
    Tile61 = 61u,
    Tile62 = 62u,
    Tile63 = 63u,
    Tile64 = 64u,
    Tile65 = 65u,
    Tile66 = 66u,
    Tile67 = 67u,
    Tile68 = 68u,
    Tile69 = 69u,
    Tile70 = 70u,
    Tile71 = 71u,
    Tile72 = 72u,
    Tile73 = 73u,
    Tile74 = 74u,
    Tile75 = 75u,
    Tile76 = 76u,
    Tile77 = 77u,
    Tile78 = 78u,
    Tile79 = 79u,
    Tile80 = 80u,
    Tile81 = 81u,
    Tile82 = 82u,
    Tile83 = 83u,
    Tile84 = 84u,
    Tile85 = 85u,
    Tile86 = 86u,
    Tile87 = 87u,
    Tile88 = 88u,
    Tile89 = 89u,
    Tile90 = 90u,
    Tile91 = 91u,
    Tile92 = 92u,
    Tile93 = 93u,
    Tile94 = 94u,
    Tile95 = 95u,
    Tile96 = 96u,
    Tile97 = 97u,
    Tile98 = 98u,
    Tile99 = 99u,
    Tile100 = 100u,
    Tile101 = 101u,
    Tile102 = 102u,
    Tile103 = 103u,
    Tile104 = 104u,
    Tile105 = 105u,
    Tile106 = 106u,
    Tile107 = 107u,
    Tile108 = 108u,
    Tile109 = 109u,
    Tile110 = 110u,
    Tile111 = 111u,
    Tile112 = 112u,
    Tile113 = 113u,
    Tile114 = 114u,
    Tile115 = 115u,
    Tile116 = 116u,
    Tile117 = 117u,
    Tile118 = 118u,
    Tile119 = 119u,
    Tile120 = 120u,
    Tile121 = 121u,
    Tile122 = 122u,
    Tile123 = 123u,
    Tile124 = 124u,
    Tile125 = 125u,
    Tile126 = 126u,
    Tile127 = 127u,
    Tile128 = 128u,
    Tile129 = 129u,
    Tile130 = 130u,
    Tile131 = 131u,
    Tile132 = 132u,
    Tile133 = 133u,
    Tile134 = 134u,
    Tile135 = 135u,
    Tile136 = 136u,
    Tile137 = 137u,
    Tile138 = 138u,
    Tile139 = 139u,
    Tile140 = 140u,
    Tile141 = 141u,
    Tile142 = 142u,
    Tile143 = 143u,
    Tile144 = 144u,
    Tile145 = 145u,
    Tile146 = 146u,
    Tile147 = 147u,
    Tile148 = 148u,
    Tile149 = 149u,
    Tile150 = 150u,
    Tile151 = 151u,
    Tile152 = 152u,
    Tile153 = 153u,
    Tile154 = 154u,
    Tile155 = 155u,
    Tile156 = 156u,
    Tile157 = 157u,
    Tile158 = 158u,
    Tile159 = 159u,
    Tile160 = 160u,
    Tile161 = 161u,
    Tile162 = 162u,
    Tile163 = 163u,
    Tile164 = 164u,
    Tile165 = 165u,
    Tile166 = 166u,
    Tile167 = 167u,
    Tile168 = 168u,
    Tile169 = 169u,
    Tile170 = 170u,
    Tile171 = 171u,
    Tile172 = 172u,
    Tile173 = 173u,
    Tile174 = 174u,
    Tile175 = 175u,
    Tile176 = 176u,
    Tile177 = 177u,
    Tile178 = 178u,
    Tile179 = 179u,
    Tile180 = 180u,
    Tile181 = 181u,
    Tile182 = 182u,
    Tile183 = 183u,
    Tile184 = 184u,
    Tile185 = 185u,
    Tile186 = 186u,
    Tile187 = 187u,
    Tile188 = 188u,
    Tile189 = 189u,
    Tile190 = 190u,
    Tile191 = 191u,
    Tile192 = 192u,
    Tile193 = 193u,
    Tile194 = 194u,
    Tile195 = 195u,
    Tile196 = 196u,
    Tile197 = 197u,
    Tile198 = 198u,
    Tile199 = 199u,
    Tile200 = 200u,
    Tile201 = 201u,
    Tile202 = 202u,
    Tile203 = 203u,
}

/// <summary>
/// Five tiers, 0 to 4, with Tier0 as the default value.
/// </summary>
internal enum ScoreTier : uint
{
    Tier0 = 0u,
    Tier1 = 1u,
    Tier2 = 2u,
    Tier3 = 3u,
    Tier4 = 4u,
}

/// <summary>
/// This enum has no Flags attribute, and its four groups reuse the values 0 to 3. Alignment.Quads
/// == Alignment.Center is therefore true, ToString on 1 may print any of that value's names, and a
/// switch statement may hold only one case label per value.
/// </summary>
public enum Alignment
{
    Left = 0,
    Center = 1,
    Right = 2,
    Justify = 3,
    Lines = 0,
    Quads = 1,
    Triangles = 2,
    Glyphs = 3,
    /// <summary>
    /// None, TopLeft, enq, Left and Lines are all 0, so default(Alignment) compares equal to every
    /// one of them.
    /// </summary>
    None = 0,
    TopLeft = 0,
    enq = 0,
    /// <summary>
    /// BlendSrc1Src shares 1 with Center and Quads, and BlendSrc0 shares 2 with Right and
    /// Triangles.
    /// </summary>
    BlendSrc1Src = 1,
    BlendSrc0 = 2,
}

/// <summary>
/// Button0 to Button129 cover 0 to 129, so every named code below 130 is also a ButtonN, as with
/// Space == Button62. Codes 200 to 212 have only the names given here.
/// </summary>
public enum ButtonCode
{
    Button0 = 0,
    Button1 = 1,
    Button2 = 2,
    Button3 = 3,
    Button4 = 4,
    Button5 = 5,
    Button6 = 6,
    Button7 = 7,
    Button8 = 8,
    Button9 = 9,
    Button10 = 10,
    Button11 = 11,
    Button12 = 12,
    Button13 = 13,
    Button14 = 14,
    Button15 = 15,
    Button16 = 16,
    Button17 = 17,
    Button18 = 18,
    Button19 = 19,
    Button20 = 20,
    Button21 = 21,
    Button22 = 22,
    Button23 = 23,
    Button24 = 24,
    Button25 = 25,
    Button26 = 26,
    Button27 = 27,
    Button28 = 28,
    Button29 = 29,
    Button30 = 30,
    Button31 = 31,
    Button32 = 32,
    Button33 = 33,
    Button34 = 34,
    Button35 = 35,
    Button36 = 36,
    Button37 = 37,
    Button38 = 38,
    Button39 = 39,
    Button40 = 40,
    Button41 = 41,
    Button42 = 42,
    Button43 = 43,
    Button44 = 44,
    Button45 = 45,
    Button46 = 46,
    Button47 = 47,
    Button48 = 48,
    Button49 = 49,
    Button50 = 50,
    Button51 = 51,
    Button52 = 52,
    Button53 = 53,
    Button54 = 54,
    Button55 = 55,
    Button56 = 56,
    Button57 = 57,
    Button58 = 58,
    Button59 = 59,
    Button60 = 60,
    Button61 = 61,
    Button62 = 62,
    Button63 = 63,
    Button64 = 64,
    Button65 = 65,
    Button66 = 66,
    Button67 = 67,
    Button68 = 68,
    Button69 = 69,
    Button70 = 70,
    Button71 = 71,
    Button72 = 72,
    Button73 = 73,
    Button74 = 74,
    Button75 = 75,
    Button76 = 76,
    Button77 = 77,
    Button78 = 78,
    Button79 = 79,
    Button80 = 80,
    Button81 = 81,
    Button82 = 82,
    Button83 = 83,
    Button84 = 84,
    Button85 = 85,
    Button86 = 86,
    Button87 = 87,
    Button88 = 88,
    Button89 = 89,
    Button90 = 90,
    Button91 = 91,
    Button92 = 92,
    Button93 = 93,
    Button94 = 94,
    Button95 = 95,
    Button96 = 96,
    Button97 = 97,
    Button98 = 98,
    Button99 = 99,
    Button100 = 100,
    Button101 = 101,
    Button102 = 102,
    Button103 = 103,
    Button104 = 104,
    Button105 = 105,
    Button106 = 106,
    Button107 = 107,
    Button108 = 108,
    Button109 = 109,
    Button110 = 110,
    Button111 = 111,
    Button112 = 112,
    Button113 = 113,
    Button114 = 114,
    Button115 = 115,
    Button116 = 116,
    Button117 = 117,
    Button118 = 118,
    Button119 = 119,
    Button120 = 120,
    Button121 = 121,
    Button122 = 122,
    Button123 = 123,
    Button124 = 124,
    Button125 = 125,
    Button126 = 126,
    Button127 = 127,
    Button128 = 128,
    Button129 = 129,
    // Android keycodes, so a device key maps straight onto a button.
    Back = 4,
    /// <summary>
    /// GamepadBack, Back and Button4 are all 4 and cannot be told apart at run time; a switch may
    /// list only one of them.
    /// </summary>
    GamepadBack = 4,
    Key1 = 8,
    Key2 = 9,
    Key3 = 10,
    DPadUp = 19,
    DPadDown = 20,
    DPadLeft = 21,
    DPadRight = 22,
    Action = 23,
    /// <summary>
    /// Up, Down, Left and Right repeat the DPad values 19 to 22.
    /// </summary>
    Up = 19,
    Down = 20,
    Left = 21,
    Right = 22,
    /// <summary>
    /// UpArrow and DownArrow are 19 and 20, not ArrowUp (209) or ArrowDown (210), so a test against
    /// one pair never matches the other.
    /// </summary>
    UpArrow = 19,
    DownArrow = 20,
    V = 50,
    Space = 62,
    Enter = 66,
    Delete = 67,
    /// <summary>
    /// Backspace equals Delete (67); likewise Cancel equals ButtonB (97) and Start equals
    /// ButtonStart (108).
    /// </summary>
    Backspace = 67,
    Stop = 86,
    PageUp = 92,
    PageDown = 93,
    ButtonA = 96,
    ButtonB = 97,
    Cancel = 97,
    ButtonX = 99,
    ButtonY = 100,
    ShoulderLeft = 102,
    ShoulderRight = 103,
    Start = 108,
    ButtonStart = 108,
    Escape = 111,
    ControlLeft = 113,
    ControlRight = 114,
    Keypad1 = 145,
    Keypad2 = 146,
    Keypad3 = 147,
    // Buttons with no Android keycode.
    LeftStickUp = 200,
    LeftStickDown = 201,
    LeftStickLeft = 202,
    LeftStickRight = 203,
    /// <summary>
    /// The Stick names repeat LeftStick 200 to 203, and ThumbstickLeft and ThumbstickRight are 202
    /// and 203, the same as LeftStickLeft and LeftStickRight.
    /// </summary>
    StickUp = 200,
    StickDown = 201,
    StickLeft = 202,
    StickRight = 203,
    ThumbstickLeft = 202,
    ThumbstickRight = 203,
    /// <summary>
    /// RightStick 204 to 207 have no other names.
    /// </summary>
    RightStickUp = 204,
    RightStickDown = 205,
    RightStickLeft = 206,
    RightStickRight = 207,
    /// <summary>
    /// Primary, Pointer and MouseLeft are one value, 208.
    /// </summary>
    Primary = 208,
    Pointer = 208,
    MouseLeft = 208,
    // Keyboard arrows (a device sends them as the DPad keycodes).
    ArrowUp = 209,
    ArrowDown = 210,
    ArrowLeft = 211,
    ArrowRight = 212,
}

/// <summary>
/// Receives input one event at a time: button down and up, typed characters, and primary and
/// secondary touch down and up, each touch tagged with a uint pointer index.
/// </summary>
internal interface ITextPrinter
{
    void OnButtonDown(ButtonCode button);
    void OnButtonUp(ButtonCode button);
    void WriteChar(char character);
    void OnPrimaryTouchDown(uint pointer, TouchState touch);
    void OnPrimaryTouchUp(uint pointer, TouchState touch);
    void OnSecondaryTouchDown(uint pointer, TouchState touch);
    void OnSecondaryTouchUp(uint pointer, TouchState touch);
}

/// <summary>
/// DeadZone follows the same pattern as the volumes on IMotionTracker: a Default method plus a
/// get/set property, so assigning DeadZone = DefaultDeadZone() restores the default.
/// </summary>
internal interface IPlayerStats
{
    float DefaultDeadZone();

    float DeadZone { get; set; }

    string GetButtonName(ButtonCode button);
    /// <summary>
    /// The button queries are keyed by ButtonCode value, so IsButtonDown(ButtonCode.Back) and
    /// IsButtonDown(ButtonCode.GamepadBack) pass the same argument.
    /// </summary>
    bool IsButtonDown(ButtonCode button);
    float GetButtonTime(ButtonCode button);
    bool WasButtonPressed(ButtonCode button);

    bool IsAlive { get; }

    /// <summary>
    /// HasItem and GetItemIcon use item 0 when called with no argument.
    /// </summary>
    bool HasItem(uint itemId = 0u);

    float PointerX { get; }
    float PointerY { get; }

    TouchState GetItemIcon(uint itemId = 0u);
    void ResetPrimaryTouches();
    uint GetSecondaryCount();
    /// <summary>
    /// The queries from IsUnlocked through GetMedal (except Save and IsCollected) are keyed by a
    /// uint level number.
    /// </summary>
    bool IsUnlocked(uint level);
    float GetBestTime(uint level);
    float GetSecondaryY(uint level);
    TouchState GetSecondaryTouch(uint level);
    void Save();
    bool IsCollected(uint itemId);
    IMedalData GetMedal(uint level);
}

internal interface ILogSink
{
    void Log(string message);
    void LogWarning(string message);
}

/// <summary>
/// Go by each property's type, not its name: Audio returns IMotionTracker, Network returns
/// IProfileStore, Settings returns IAudioBank, InputState returns IDialogue, and GameSurface
/// returns IPlayerStats.
/// </summary>
internal interface IGameContext
{
    long FrameNumber { get; }
    IDialogue InputState { get; }
    IAudioBank Settings { get; }
    ILogSink Log { get; }

    void Initialize();

    IGridBuffer Texts { get; }
    IEventQueue LoadQueue { get; }
    IPathService DefaultFont { get; }
    IPathService SecondaryFont { get; }
    IResourceTable Profiles { get; }
    IConfigStore DefaultTheme { get; }
    IEntityPool Game { get; }
    IStatsQuery GameInterface { get; }
    IPlayerStats GameSurface { get; }
    IMotionTracker Audio { get; }
    IProfileStore Network { get; }

    void OpenConsole();
    bool HandleInput(GameScreen screen);
    void Resume();
    void SetPaused(bool paused);
}

/// <summary>
/// Covers effect and music playback. Each volume has a Default method and a get/set property, and
/// the rate arguments default to 1.
/// </summary>
internal interface IMotionTracker
{
    float DefaultEffectsVolume();

    float EffectsVolume { get; set; }

    void PlayEffect(uint id, uint target, float value, float weight = 1f);
    /// <summary>
    /// The AtDistance forms add a range and a distance after the volume; ScheduleLoop mirrors
    /// PlayEffect's id and effectId with no target.
    /// </summary>
    void PlayEffectAtDistance(uint id, uint effectId, float volume, float range, float distance, float rate = 1f);
    void ScheduleLoop(uint id, uint effectId, float volume, float rate = 1f);
    void ScheduleLoopAtDistance(uint id, uint effectId, float volume, float range, float distance, float rate = 1f);
    float DefaultMusicVolume();

    float MusicVolume { get; set; }

    void SwitchMusic(uint id, float volume, float fade, bool restart);
    bool IsMusicActive(uint id);

    float MusicDuration { get; }
    float MusicPosition { get; }
    /// <summary>
    /// MusicPlaybackRate is set-only, so a caller that needs the current rate must keep its own
    /// copy.
    /// </summary>
    float MusicPlaybackRate { set; }
    float PrimaryMusicLevel { get; }
    float SecondaryMusicLevel { get; }
}

/// <summary>
/// Most members take font and text ids as uints; only DrawWrappedText, MeasureWrapped and
/// MeasureTextWidth take a StringBuilder.
/// </summary>
public interface ISpriteBatch
{
    void Submit(Rgb colour);
    void Submit(Rgba colour);

    IBounds Bounds { get; }

    void SetClip(float x, float y, float width, float height);
    void Flush();
    void Begin();
    void DrawSprite(uint fontId, uint textId, float x, float y, float scale, Alignment alignment);
    void DrawAligned(uint fontId, uint textId, float x, float y, float width, float height, float scale, Alignment alignment);
    void DrawSprite(uint fontId, uint textId, float x, float y, float scale, Alignment alignment, Rgba colour);
    void DrawAligned(uint fontId, uint textId, float x, float y, float width, float height, float scale, Alignment alignment, Rgba colour);
    /// <summary>
    /// The six DrawLabel overloads are told apart by their arguments: DrawLabel(f, t, x, y, w, h,
    /// align) draws in a box with no scale, while adding a float before align selects the scaled
    /// form, and a trailing Rgba selects the coloured one.
    /// </summary>
    void DrawLabel(uint fontId, uint textId, float x, float y, Alignment alignment);
    void DrawLabel(uint fontId, uint textId, float x, float y, float width, float height, Alignment alignment);
    void DrawLabel(uint fontId, uint textId, float x, float y, float width, float height, float scale, Alignment alignment);
    void DrawLabel(uint fontId, uint textId, float x, float y, Alignment alignment, Rgba colour);
    void DrawLabel(uint fontId, uint textId, float x, float y, float width, float height, Alignment alignment, Rgba colour);
    void DrawLabel(uint fontId, uint textId, float x, float y, float width, float height, float scale, Alignment alignment, Rgba colour);
    void ApplyEffect(SpriteBatch effect);
    void DrawSpan(uint spriteId, float x, float y, float width, Alignment alignment);
    void DrawSpan(uint spriteId, float x, float y, float width, Alignment alignment, uint count, Rgba colour);
    void DrawGrid(float x, float y, float width, float height, Alignment alignment, Rgba colour);
    void DrawGrid(float x, float y, float width, float height, Alignment alignment, Rgba topLeft, Rgba topRight, Rgba bottomLeft, Rgba bottomRight);
    void DrawStrip(float x, float y, float width, float height, Rgb colour, float alpha);
    void DrawRing(float x, float y, float innerRadius, float outerRadius, float thickness, Alignment alignment, Rgba colour);
    /// <summary>
    /// lineHeight is a nullable float that defaults to null. The flags and alignment parameters use
    /// separate enums, SpriteFlags and Alignment.
    /// </summary>
    void DrawWrapped(uint fontId, float x, float y, float width, float height, float scale, uint textId, SpriteFlags flags, Alignment alignment, Rgba colour, float? lineHeight = null);
    void DrawWrappedText(uint fontId, float x, float y, float width, float height, float scale, StringBuilder text, SpriteFlags flags, Alignment alignment, Rgba colour, bool shrinkToFit = false, float? lineHeight = null);
    /// <summary>
    /// These four measuring signatures match IStatsQuery's exactly, so a class implementing both
    /// interfaces satisfies both with one set of public methods.
    /// </summary>
    float MeasureText(uint fontId, float scale, uint textId, float? maxWidth = null);
    float MeasureWidth(uint fontId, float scale, uint textId);
    float MeasureWrapped(uint fontId, float scale, StringBuilder text, float? maxWidth = null);
    float MeasureTextWidth(uint fontId, float scale, StringBuilder text);
    void DrawFrame(float thickness, Rgba colour, uint frameId);
}

/// <summary>
/// Intersects takes x, y, width and height, while Overlaps takes edges. A 30 by 40 box at (10, 20)
/// is Intersects(10, 20, 30, 40, m) but Overlaps(10, 20, 40, 60).
/// </summary>
public interface IBounds
{
    void Grow(float x, float y, float amount);
    void Shrink(float x, float y, float amount);

    float Left { get; }
    float Right { get; }
    float Top { get; }
    float Bottom { get; }
    float Width { get; }
    float Height { get; }
    float CenterX { get; }
    float CenterY { get; }

    bool Contains(float x, float y, float margin);
    bool Intersects(float x, float y, float width, float height, float margin);
    bool Overlaps(float left, float top, float right, float bottom);
    bool OverlapsWithMargin(float left, float top, float right, float bottom, float margin);
}

/// <summary>
/// The parameters can be met by a lambda such as (b, x, y, f, t, s, a, c) =&gt; b.DrawSprite(f, t,
/// x, y, s, a, c), which forwards to ISpriteBatch's coloured DrawSprite in its order.
/// </summary>
internal delegate void SpawnCallback(ISpriteBatch batch, float x, float y, uint fontId, uint textId, float scale, Alignment alignment, Rgba colour);

/// <summary>
/// Spawn takes no batch or position, unlike SpawnCallback, which receives the batch, x and y as
/// well. ScalePercent is an int get/set property.
/// </summary>
internal interface IEntityPool
{
    IBounds Bounds { get; }

    void Spawn(uint fontId, uint textId, float scale, Alignment alignment, Rgba colour);
    void RegisterSpawn(SpawnCallback callback);
    void ResetScale();
    void Clear();
    void SetKeyboardVisible(bool visible);

    IInventory Display { get; }
    int ScalePercent { get; set; }

    void Recycle();
}

internal delegate void ItemCallback(uint id, IRoomVisitor visitor);

internal interface IEventQueue
{
    /// <summary>
    /// Enqueue(id, name, true) binds to the three-parameter form; setting silent requires passing
    /// repeat too. Enqueue(id, null) does not compile, because null converts to both ItemCallback
    /// and string.
    /// </summary>
    void Enqueue(uint id, ItemCallback callback, bool urgent = false);
    void Enqueue(uint id, string name, bool urgent = false);
    void Enqueue(uint id, string name, bool urgent, bool repeat, bool silent = false);
    void Post(uint id, string name, bool urgent = false);
    void PostNow(uint id, string name);

    uint PendingCount { get; }
    uint TickCount { get; }

    bool TryDequeue();
    void Flush();
}

/// <summary>
/// VisitTile and VisitRow flip nothing unless asked; VisitCell sizes cells in uints while VisitZone
/// uses floats.
/// </summary>
internal interface IRoomVisitor
{
    void Unload(uint roomId);
    void VisitTile(uint x, uint y, PixelCanvas canvas, bool flipX = false, bool flipY = false);
    void VisitRow(uint row, PixelCanvas canvas, uint start, uint count, bool flipX = false, bool flipY = false);
    void VisitCell(uint x, uint y, PixelCanvas canvas, uint width, uint height);
    void VisitZone(uint x, uint y, float width, float height, List<KerningPair> pairs, uint fontId);
    bool IsVisited(uint roomId);
}

/// <summary>
/// Rename and Delete report through a bool, but Create returns nothing, so CanCreate is the only
/// check available before creating.
/// </summary>
internal interface IResourceTable
{
    uint Count { get; }

    string GetNameById(uint id);
    bool CanCreate(string name);
    void Create(string name);
    bool Rename(string name, string newName);
    bool Delete(string name);
    void Load(string name);

    bool IsOpen { get; }
    string ProfileName { get; }

    void Unload();
}

/// <summary>
/// Carries the Flags attribute, yet names overlap across groups: Blink, Right and RightAligned are
/// all 2. HasFlag on any zero member (None, Normal, Opaque, TopLeft) is always true, so test those
/// by equality.
/// </summary>
[Flags]
public enum SpriteFlags
{
    Normal = 0,
    Mirrored = 1,
    /// <summary>
    /// Rotated is 5 (Mirrored 1 | Outlined 4) and Tinted is 9 (Mirrored 1 | Shadowed 8), so
    /// HasFlag(Mirrored) is true for both.
    /// </summary>
    Rotated = 5,
    Tinted = 9,
    Opaque = 0,
    Additive = 1,
    Blink = 2,
    Static = 0,
    Outlined = 4,
    Shadowed = 8,
    Glow = 16,
    // Text layout flags.
    None = 0,
    Default = 0,
    TopLeft = 0,
    xgg = 0,
    CenterHorizontal = 1,
    Right = 2,
    RightAligned = 2,
    CenterVertical = 4,
    MiddleLeft = 4,
    gcc = 4,
    /// <summary>
    /// The composites are unions of bits: Center is CenterHorizontal 1 | CenterVertical 4 = 5,
    /// MiddleRight is 4 | 2 = 6, and BottomRight is Bottom 8 | Right 2 = 10.
    /// </summary>
    Center = 5,
    Centered = 5,
    MiddleCenter = 5,
    MiddleAligned = 5,
    gcd = 5,
    MiddleRight = 6,
    Bottom = 8,
    BottomLeft = 8,
    BottomRight = 10,
    /// <summary>
    /// No other member uses the bits 32, 64, 128 or 256, so NoKerning, Outline, Shadow and Fit can
    /// each be tested alone.
    /// </summary>
    NoKerning = 32,
    Outline = 64,
    Shadow = 128,
    Fit = 256,
}

/// <summary>
/// The stat queries are keyed by a statId and a level; only GetSnapshot returns a colour.
/// </summary>
internal interface IStatsQuery
{
    float GetTotal(uint statId, uint level);
    float GetAverage(uint statId, uint level);
    float GetMaximum(uint statId, uint level);
    float GetSpriteHeight(uint statId, uint level);
    float GetVariance(uint statId, uint level);
    Rgb GetSnapshot(uint statId, uint level);
    float MeasureText(uint fontId, float scale, uint textId, float? maxWidth = null);
    float MeasureWidth(uint fontId, float scale, uint textId);
    float MeasureWrapped(uint fontId, float scale, StringBuilder text, float? maxWidth = null);
    float MeasureTextWidth(uint fontId, float scale, StringBuilder text);
}

/// <summary>
/// Write(k, 5) binds to the int overload and Write(k, null) to the string one, and each passes save
/// = true unless told otherwise.
/// </summary>
internal interface IConfigStore
{
    List<string> GetKeys();
    int ReadInt(string key, int defaultValue = 0);
    string ReadString(string key, string defaultValue = "");
    void Write(string key, int value, bool save = true);
    void Write(string key, string value, bool save = true);
}

internal interface IGridBuffer
{
    uint[] Cells { get; }

    bool IsOccupied(uint cell);
    void SetLabel(uint cell, string label);
    StringBuilder BuildLabel(uint cell);
}

/// <summary>
/// Everything here is read-only apart from ShowHelp; GetTextLines takes a first index and a count.
/// </summary>
internal interface IAudioBank
{
    bool ShowCursor { get; }
    bool SfxEnabled { get; }
    bool AutoRun { get; }
    string[] TestDeviceIds { get; }
    string SuggestedName { get; }
    string AssemblyDetails { get; }
    int VersionMajor { get; }
    int VersionMinor { get; }

    string[] GetTextLines(uint first, uint count);

    bool AlternateLayout { get; }
    bool ShowExtraOptions { get; }
    bool HasExitButton { get; }
    bool UseTopToolbar { get; }
    bool IsLargeScreen { get; }
    bool TouchControls { get; }

    void ShowHelp();
}

/// <summary>
/// OpenWrite returns a StreamWriter, which buffers unless AutoFlush is set, so written data reaches
/// the file only on Flush or Dispose.
/// </summary>
internal interface IFileSystem
{
    bool IsReadOnly { get; }

    List<string> ListFiles(string directory, bool recursive);
    bool FileExists(string path);
    StreamWriter OpenWrite(string path);
    StreamReader OpenRead(string path);
    bool Copy(string source, string destination);
    bool DeleteFile(string path);
}

/// <summary>
/// The At methods take a directory and a file name separately, while GetFullPath and IsSamePath
/// take whole paths.
/// </summary>
internal interface IPathService
{
    string BasePath { get; }

    string GetFullPath(string path);
    List<string> ListFilesAt(string directory, string pattern, bool recursive);
    bool IsSamePath(string first, string second);
    StreamWriter OpenWriteAt(string directory, string fileName);
    StreamReader OpenReadAt(string directory, string fileName);
}

/// <summary>
/// Mode changes go through SetMode, RevertMode and ConfirmMode, and GetModes lists the choices for
/// a given ResultRank.
/// </summary>
internal interface IInventory
{
    AspectRatio NativeMode { get; }
    AspectRatio CurrentMode { get; }

    List<AspectRatio> GetModes(ResultRank rank);
    void SetMode(AspectRatio item);
    void RevertMode();
    void ConfirmMode();

    ResultGrade Quality { get; set; }
}

/// <summary>
/// The Id arguments here equal MessageId.Message8 to Message10.
/// </summary>
internal enum ResultRank
{
    [Id(2000000008u)]
    Wide = 0,
    [Id(2000000009u)]
    Other = 1,
    [Id(2000000010u)]
    All = 2,
}

/// <summary>
/// The Id arguments here equal MessageId.Message11 and Message12.
/// </summary>
internal enum ResultGrade
{
    [Id(2000000011u)]
    Pass = 0,
    [Id(2000000012u)]
    Fail = 1,
}

internal interface IProfileStore
{
    bool SendMessage(string name);
    bool SendData(string name, string data);
    string EscapeUrl(string url);
    void OpenUrl(string url);
    void ShowFacebookPage();
    void ShowTwitterPage();
    void ShowMoreGames();
}

/// <summary>
/// AllowedNameChars and MaxNameLength sit beside TryCreateProfile, so a caller can check a name
/// against them before the call.
/// </summary>
internal interface IDialogue
{
    void Connect();

    bool IsConnected { get; }

    bool TryCreateProfile(string name);

    string AllowedNameChars { get; }
    uint MaxNameLength { get; }

    bool DebugMode { get; }
    bool IsEnabled { get; }

    void ShowMore();
}

/// <summary>
/// Every member is a get-only property.
/// </summary>
internal interface IMedalData
{
    bool HasGold { get; }
    bool HasSilver { get; }
    bool HasBronze { get; }
    bool HasPlatinum { get; }
    bool IsEarned { get; }
    float TimeLimit { get; }
    float ParTime { get; }
    float BestTime { get; }
    float Score { get; }
    float ScoreTarget { get; }
    float Multiplier { get; }
    float Bonus { get; }
    float Penalty { get; }
    float Threshold { get; }
    float Ratio { get; }
    bool IsNew { get; }
    bool IsCompleted { get; }
    bool IsLocked { get; }
    bool IsFlagged { get; }
    bool IsShown { get; }
    bool IsHidden { get; }
    bool IsSelected { get; }
    bool IsAnimated { get; }
    bool IsDone { get; }
}

/// <summary>
/// There are thirteen members, each worth 2000000000 plus its suffix; even Message12 fits within
/// int as well as uint.
/// </summary>
internal enum MessageId : uint
{
    Message0 = 2000000000u,
    Message1 = 2000000001u,
    Message2 = 2000000002u,
    Message3 = 2000000003u,
    Message4 = 2000000004u,
    Message5 = 2000000005u,
    Message6 = 2000000006u,
    Message7 = 2000000007u,
    Message8 = 2000000008u,
    Message9 = 2000000009u,
    Message10 = 2000000010u,
    Message11 = 2000000011u,
    Message12 = 2000000012u,
}
