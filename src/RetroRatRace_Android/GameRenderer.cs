/*
 * Keeps the touch, cursor and text state for a renderer whose actual drawing and input come from
 * subclasses. The subclass supplies the normalized pointer, the colour, the layer switches
 * (BeginLines and the others) and the grid and ring primitives. Touches are stored per slot in
 * TouchSlot structs in input units. They are mapped to screen space only on read, through the
 * ValueTween held in Animator, which also serves as Bounds. Touch start and end events are
 * forwarded to ScreenManager, and Tick keeps held durations growing. Font queries go to a
 * LayoutEngine, and LayoutText does measuring and glyph placement for wrapped, aligned and kerned
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Views;
using OpenTK.Platform.Android;
internal abstract class GameRenderer : IRoomVisitor, IEntityPool, IStatsQuery, ISpriteBatch, IPlayerStats {
/// <summary>
/// Any slot outside the two primary slots reads as not held instead of indexing past the array.
/// </summary>
public bool HasItem(uint slot) {
if (!IsPrimarySlot(slot)) {
return false;
}
return primarySlots[(int)slot].IsActive;
}
/// <summary>
/// Reports the subclass's normalized pointer in screen units; see ToScreenX for the mapping.
/// </summary>
public float PointerX {
get {
return ToScreenX(NormalizedX);
}
}
public float PointerY {
get {
return ToScreenY(NormalizedY);
}
}
/// <summary>
/// The position reported is the shared pointer, not the slot's stored position, while duration and
/// origin come from the slot. An invalid slot yields an inactive state with every value zero.
/// </summary>
public TouchState GetItemIcon(uint slot) {
if (!IsPrimarySlot(slot)) {
return new TouchState(false, 0f, 0f, 0L, 0f, 0f);
}
return new TouchState(HasItem(slot), PointerX, PointerY, primarySlots[(int)slot].Duration, ToScreenX(primarySlots[(int)slot].OriginX), ToScreenY(primarySlots[(int)slot].OriginY));
}
public void ResetPrimaryTouches() {
for (int a = 0; a < PrimarySlotCount; a++) {
primarySlots[a].Reset();
}
}
/// <summary>
/// Returns the constant slot count, which stays the same however many slots are held.
/// </summary>
public uint GetSecondaryCount() {
return SecondarySlotCount;
}
public bool IsUnlocked(uint slot) {
if (!IsSecondarySlot(slot)) {
return false;
}
return secondarySlots[(int)slot].IsActive;
}
/// <summary>
/// Returns the screen X of the secondary slot's current position, or 0 for a slot outside the ten.
/// </summary>
public float GetBestTime(uint slot) {
if (!IsSecondarySlot(slot)) {
return 0f;
}
return ToScreenX(secondarySlots[(int)slot].CurrentX);
}
public float GetSecondaryY(uint slot) {
if (!IsSecondarySlot(slot)) {
return 0f;
}
return ToScreenY(secondarySlots[(int)slot].CurrentY);
}
public TouchState GetSecondaryTouch(uint slot) {
if (!IsSecondarySlot(slot)) {
return new TouchState(false, 0f, 0f, 0L, 0f, 0f);
}
return new TouchState(secondarySlots[(int)slot].IsActive, ToScreenX(secondarySlots[(int)slot].CurrentX), ToScreenY(secondarySlots[(int)slot].CurrentY), secondarySlots[(int)slot].Duration, ToScreenX(secondarySlots[(int)slot].OriginX), ToScreenY(secondarySlots[(int)slot].OriginY));
}
/// <summary>
/// Clears every secondary slot without notifying ScreenManager; nothing here is written to storage.
/// </summary>
public void Save() {
for (int a = 0; a < SecondarySlotCount; a++) {
secondarySlots[a].Reset();
}
}
/// <summary>
/// The list holds the four medals created by the constructor, so indexes 4 and up read as false.
/// </summary>
public bool IsCollected(uint index) {
if (index >= medals.Count) {
return false;
}
return medals[(int)index].HasGold;
}
/// <summary>
/// Out-of-range indexes get the shared nullMedal object, so callers never receive null.
/// </summary>
public IMedalData GetMedal(uint index) {
if (index >= medals.Count) {
return nullMedal;
}
return medals[(int)index];
}
/// <summary>
/// Draws nothing when the cursor setting is off. Otherwise it hands the appearance last stored by
/// Spawn to the current callback, which is DrawDefaultCursor unless RegisterSpawn replaced it.
/// </summary>
public void Begin() {
if (!GameEngine.Instance.Settings.ShowCursor) {
return;
}
spawnCallback.Invoke(this, PointerX, PointerY, cursorSheet, cursorSprite, cursorScale, cursorAlignment, cursorColour);
}
/// <summary>
/// The slot is started before ScreenManager is told, so a handler that queries HasItem during the
/// event already sees the touch as held. The event reports zero duration with origin equal to the
/// position.
/// </summary>
protected void StartPrimaryTouch(uint slot, float x, float y) {
if (!IsPrimarySlot(slot)) {
return;
}
primarySlots[(int)slot].Start(x, y, GameEngine.Instance.ElapsedMilliseconds);
GameEngine.Instance.ScreenManager.OnPrimaryTouchDown(slot, new TouchState(true, ToScreenX(x), ToScreenY(y), 0L, ToScreenX(x), ToScreenY(y)));
}
/// <summary>
/// Every primary slot receives the same position; slots not currently held ignore it because
/// TouchSlot.Move returns early.
/// </summary>
protected void MovePrimaryTouches(float x, float y) {
for (uint c = 0u; c < PrimarySlotCount; c++) {
primarySlots[(int)c].Move(x, y, GameEngine.Instance.ElapsedMilliseconds);
}
}
/// <summary>
/// Must run once per frame: Update only advances lastTime on held slots, and that is what makes
/// Duration grow while a finger stays down.
/// </summary>
public void Tick() {
frameNumber++;
long now = GameEngine.Instance.ElapsedMilliseconds;
for (uint b = 0u; b < PrimarySlotCount; b++) {
primarySlots[(int)b].Update(now);
}
for (uint c = 0u; c < SecondarySlotCount; c++) {
secondarySlots[(int)c].Update(now);
}
}
/// <summary>
/// The up event is built before Reset because Reset zeroes the duration and origin it reports.
/// Duration here reflects the last Tick or Move, since no Update runs first.
/// </summary>
protected void EndPrimaryTouch(uint slot, float x, float y) {
if (!IsPrimarySlot(slot)) {
return;
}
GameEngine.Instance.ScreenManager.OnPrimaryTouchUp(slot, new TouchState(false, ToScreenX(x), ToScreenY(y), primarySlots[(int)slot].Duration, ToScreenX(primarySlots[(int)slot].OriginX), ToScreenY(primarySlots[(int)slot].OriginY)));
primarySlots[(int)slot].Reset();
}
/// <summary>
/// Drops primary touches without raising any up event.
/// </summary>
protected void CancelPrimaryTouches() {
for (uint a = 0u; a < PrimarySlotCount; a++) {
primarySlots[(int)a].Reset();
}
}
protected void StartSecondaryTouch(uint slot, float x, float y) {
if (!IsSecondarySlot(slot)) {
return;
}
secondarySlots[(int)slot].Start(x, y, GameEngine.Instance.ElapsedMilliseconds);
GameEngine.Instance.ScreenManager.OnSecondaryTouchDown(slot, new TouchState(true, ToScreenX(x), ToScreenY(y), 0L, ToScreenX(x), ToScreenY(y)));
}
protected void MoveSecondaryTouch(uint slot, float x, float y) {
if (!IsSecondarySlot(slot)) {
return;
}
secondarySlots[(int)slot].Move(x, y, GameEngine.Instance.ElapsedMilliseconds);
}
protected void EndSecondaryTouch(uint slot, float x, float y) {
if (!IsSecondarySlot(slot)) {
return;
}
// Refreshes the time before reporting, so the duration includes time up to the release itself.
secondarySlots[(int)slot].Update(GameEngine.Instance.ElapsedMilliseconds);
GameEngine.Instance.ScreenManager.OnSecondaryTouchUp(slot, new TouchState(false, ToScreenX(x), ToScreenY(y), secondarySlots[(int)slot].Duration, ToScreenX(secondarySlots[(int)slot].OriginX), ToScreenY(secondarySlots[(int)slot].OriginY)));
secondarySlots[(int)slot].Reset();
}
protected void CancelSecondaryTouch(uint slot) {
if (!IsSecondarySlot(slot)) {
return;
}
secondarySlots[(int)slot].Reset();
}
/// <summary>
/// Example: with slots 0 and 1 held it returns 2; with all ten held it returns null.
/// </summary>
protected uint? FindFreeSlot() {
for (uint a = 0u; a < SecondarySlotCount; a++) {
if (!IsUnlocked(a)) {
return new uint?(a);
}
}
return null;
}
public SlotGroup GetSlot(uint font) {
return layout.GetSlotGroup(font);
}
public void Unload(uint font) {
// Throws EngineException when the subclass reports it is not attached, before the layout is
// touched.
EnsureAttached();
layout.Unload(font);
}
public void VisitTile(uint font, uint id, PixelCanvas canvas, bool firstFlag, bool secondFlag) {
// The trace scope wraps the attach check, so it is disposed even when that check throws.
using (new ScopedTrace(StringTable.Get(46696), StringTable.Get(46728), "")) {
EnsureAttached();
layout.VisitTile(font, id, canvas, canvas.CenterX, canvas.CenterY, firstFlag, secondFlag);
}
}
public void VisitRow(uint font, PixelCanvas canvas, uint columns, uint rows, bool firstFlag, bool secondFlag) {
using (new ScopedTrace(StringTable.Get(46696), StringTable.Get(46757), "")) {
EnsureAttached();
// Rows are always visited starting from id 0, positioned at the canvas centre.
layout.VisitRow(font, 0u, canvas, columns, rows, canvas.CenterX, canvas.CenterY, firstFlag, secondFlag);
}
}
public void VisitCell(uint font, uint id, PixelCanvas canvas, uint columns, uint rows) {
using (new ScopedTrace(StringTable.Get(46696), StringTable.Get(46813), "")) {
EnsureAttached();
layout.VisitCell(font, id, canvas, columns, rows, canvas.CenterX, canvas.CenterY);
}
}
public void VisitZone(uint font, uint baseSize, float lineSpacing, float baseline, List<KerningPair> kerning, uint tightening) {
using (new ScopedTrace(StringTable.Get(46696), StringTable.Get(46793), "")) {
EnsureAttached();
// Stores the metrics later read by text layout; BaseSize 0 makes DrawWrappedText skip drawing for
// this font.
layout.SetFontMetrics(font, new FontMetrics(baseSize, lineSpacing, baseline, kerning, tightening));
}
}
public bool IsVisited(uint font) {
EnsureAttached();
return layout.IsVisited(font);
}
/// <summary>
/// The same ValueTween drives every ToScreenX and ToScreenY conversion and the full-screen Submit.
/// </summary>
public IBounds Bounds {
get {
return Animator;
}
}
public void ResetSpawn() {
spawnCallback = new SpawnCallback(DrawDefaultCursor);
}
public void RegisterSpawn(SpawnCallback callback) {
this.spawnCallback = callback;
}
/// <summary>
/// Only records the cursor look; nothing is drawn until the next Begin.
/// </summary>
public void Spawn(uint sheet, uint sprite, float scale, Alignment alignment, Rgba colour) {
this.cursorSheet = sheet;
this.cursorSprite = sprite;
this.cursorScale = scale;
this.cursorAlignment = alignment;
this.cursorColour = colour;
}
/// <summary>
/// When the sprite reports a total of 0, three lines form an arrow, coloured by a new Random on
/// each call, so the colour changes every frame. Example: bounds width 200 gives tSize 4, arm
/// length 6, offset 4.4 and line thickness about 1.33.
/// </summary>
private static void DrawDefaultCursor(ISpriteBatch batch, float x, float y, uint sheet, uint sprite, float scale, Alignment alignment, Rgba colour) {
if (GameEngine.Instance.GameLoop.GetTotal(sheet, sprite) == 0f) {
float tSize = GameEngine.Instance.GameLoop.Bounds.Width * 1f / 50f;
float armLength = tSize * 1.5f;
float armThickness = tSize * 1.1f;
float length = GameEngine.Instance.GameLoop.Bounds.Width / 150f;
Random ran = new Random();
Rgba r = new Rgba((float)ran.NextDouble(), (float)ran.NextDouble(), (float)ran.NextDouble(), 1f);
batch.DrawRing(x, y, x, y + armLength, length, Alignment.Lines, r);
batch.DrawRing(x + tSize, y + armThickness, x, y + armLength, length, Alignment.Lines, r);
batch.DrawRing(x, y, x + tSize, y + armThickness, length, Alignment.Lines, r);
return;
}
// Otherwise the sprite is drawn with rotation 0 at the stored scale, alignment and colour.
batch.DrawLabel(sheet, sprite, x, y, 0f, scale, alignment, colour);
}
public float GetTotal(uint font, uint glyph) {
return layout.GetTotal(font, glyph);
}
public float GetAverage(uint font, uint glyph) {
return layout.GetAverage(font, glyph);
}
public float GetMaximum(uint font, uint glyph) {
return layout.GetMaximum(font, glyph);
}
public float GetSpriteHeight(uint font, uint glyph) {
return layout.GetSpriteHeight(font, glyph);
}
public float GetVariance(uint font, uint glyph) {
return layout.GetVariance(font, glyph);
}
public Rgb GetSnapshot(uint font, uint glyph) {
return layout.GetSnapshot(font, glyph);
}
/// <summary>
/// The default text id measures as 0 without building a label.
/// </summary>
public float MeasureText(uint font, float size, uint textId, float? offset = default(float?)) {
if (textId == TextTable.DefaultId) {
return 0f;
}
return MeasureWrapped(font, size, GameEngine.Instance.Texts.BuildLabel(textId), offset);
}
public float MeasureWidth(uint font, float size, uint textId) {
if (textId == TextTable.DefaultId) {
return 0f;
}
return MeasureTextWidth(font, size, GameEngine.Instance.Texts.BuildLabel(textId));
}
/// <summary>
/// Spacing is the negative tightening plus any offset, e.g. tightening 1 and offset 0.5 give -0.5.
/// The Width pass runs over every line and returns the widest one without drawing.
/// </summary>
public float MeasureWrapped(uint font, float size, StringBuilder text, float? offset = default(float?)) {
float yOffset = -(float)layout.GetFontMetrics(font).Tightening;
if (offset.HasValue) {
yOffset += offset.Value;
}
return LayoutText(font, size, 0f, 0f, 0f, text, SpriteFlags.None, yOffset, false, 0, TextPass.Width);
}
public float MeasureTextWidth(uint font, float size, StringBuilder text) {
// Returns a height, not a width: line spacing times size per line. Example: spacing 1.2, size 10
// and "a\nb" give 24.
return MeasureHeight(text, layout.GetFontMetrics(font).LineSpacing * size);
}
public void Submit(Rgba colour) {
// Covers the whole current bounds with one grid on the Lines layer.
DrawGrid(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height, Alignment.Lines, colour);
}
public void DrawSprite(uint font, uint id, float x, float y, float scale, Alignment alignment) {
// Each draw call selects the layer, then sets the colour, then lets the layout emit. The no-colour
// overloads use white.
DispatchLayer(alignment);
SetColor(new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue));
layout.DrawSprite(font, id, x, y, scale);
}
public void DrawAligned(uint font, uint id, float x, float y, float rotation, float scale, float depth, Alignment alignment) {
DispatchLayer(alignment);
SetColor(new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue));
layout.DrawAligned(font, id, x, y, rotation, scale, depth);
}
public void DrawSprite(uint font, uint id, float x, float y, float scale, Alignment alignment, Rgba colour) {
DispatchLayer(alignment);
SetColor(colour);
layout.DrawSprite(font, id, x, y, scale);
}
public void DrawAligned(uint font, uint id, float x, float y, float rotation, float scale, float depth, Alignment alignment, Rgba colour) {
DispatchLayer(alignment);
SetColor(colour);
layout.DrawAligned(font, id, x, y, rotation, scale, depth);
}
public void DrawLabel(uint font, uint id, float x, float y, Alignment alignment) {
DispatchLayer(alignment);
SetColor(new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue));
layout.DrawLabel(font, id, x, y);
}
public void DrawLabel(uint font, uint id, float x, float y, float rotation, float scale, Alignment alignment) {
DispatchLayer(alignment);
SetColor(new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue));
layout.DrawLabel(font, id, x, y, rotation, scale);
}
public void DrawLabel(uint font, uint id, float x, float y, float rotation, float scale, float depth, Alignment alignment) {
DispatchLayer(alignment);
SetColor(new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue));
layout.DrawLabel(font, id, x, y, rotation, scale, depth);
}
public void DrawLabel(uint font, uint id, float x, float y, Alignment alignment, Rgba colour) {
DispatchLayer(alignment);
SetColor(colour);
layout.DrawLabel(font, id, x, y);
}
public void DrawLabel(uint font, uint id, float x, float y, float rotation, float scale, Alignment alignment, Rgba colour) {
DispatchLayer(alignment);
SetColor(colour);
layout.DrawLabel(font, id, x, y, rotation, scale);
}
public void DrawLabel(uint font, uint id, float x, float y, float rotation, float scale, float depth, Alignment alignment, Rgba colour) {
DispatchLayer(alignment);
SetColor(colour);
layout.DrawLabel(font, id, x, y, rotation, scale, depth);
}
public void ApplyEffect(SpriteBatch batch) {
// The layer is taken from the batch's own alignment rather than a parameter.
DispatchLayer(batch.Alignment);
layout.ApplyEffect(batch);
}
public void DrawSpan(uint sheet, float x, float y, float scale, Alignment alignment) {
DispatchLayer(alignment);
SetColor(new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
spriteBatch.BeginSprite(sheet, alignment);
spriteBatch.Place(x, y, scale);
// End receives this renderer so the batch can draw through it.
spriteBatch.End(this);
}
public void DrawSpan(uint sheet, float x, float y, float scale, Alignment alignment, uint index, Rgba colour) {
// After the sprite, slot index of the sheet's group is outlined. The offset is measured from slot
// 0 and scaled by slot 0's scale and the draw scale, while the size uses the draw scale alone.
// Nothing extra is drawn for a missing group or an index past its count.
DrawSpan(sheet, x, y, scale, alignment);
SlotGroup group = layout.GetSlotGroup(sheet);
if (group != null && index < group.Count) {
float left = x + group[index].OffsetX(group[0u]) * group[0u].ScaleX * scale;
float top = y + group[index].OffsetY(group[0u]) * group[0u].ScaleY * scale;
float width = group[index].Width * scale;
float height = group[index].Height * scale;
DrawGrid(left, top, width, height, Alignment.Quads, colour);
}
}
public void DrawWrapped(uint font, float size, float x, float y, float width, float height, uint textId, SpriteFlags flags, Alignment alignment, Rgba colour, float? offset = default(float?)) {
// The default text id draws nothing, matching MeasureText returning 0.
if (textId == TextTable.DefaultId) {
return;
}
DrawWrappedText(font, size, x, y, width, height, GameEngine.Instance.Texts.BuildLabel(textId), flags, alignment, colour, false, offset);
}
public void DrawWrappedText(uint font, float size, float x, float y, float width, float height, StringBuilder text, SpriteFlags flags, Alignment alignment, Rgba colour, bool showCaret = false, float? offset = default(float?)) {
using (new ScopedTrace(StringTable.Get(46696), StringTable.Get(46816), "")) {
DispatchLayer(alignment);
SetColor(colour);
FontMetrics metrics = layout.GetFontMetrics(font);
// BaseSize 0 would make LayoutText divide by zero when computing the scale, so drawing stops here.
// Returning inside the using still disposes the trace.
if (metrics.BaseSize == 0u) {
return;
}
// CenterVertical is tested first, so it wins when Bottom is also set. Example: box height 100 and
// a 24-tall block move y down by 38.
if ((flags & SpriteFlags.CenterVertical) != 0) {
y += (height - MeasureHeight(text, metrics.LineSpacing * size)) / 2f;
}
else if ((flags & SpriteFlags.Bottom) != 0) {
y += height - MeasureHeight(text, metrics.LineSpacing * size);
}
// Moves from the top of the block down to the first baseline.
y = y + metrics.Baseline * size;
float spacing = -(float)metrics.Tightening;
if (offset.HasValue) {
spacing += offset.Value;
}
spriteBatch.BeginText(font, alignment, colour);
LayoutText(font, size, x, y, width, text, flags, spacing, showCaret, 0, TextPass.Draw);
spriteBatch.End(this);
}
}
/// <summary>
/// Walks the text from start, advancing x by each glyph and y by the line height on each newline,
/// and returns the widest line. Control codes below 32 and 127 to 159 emit nothing; only newline
/// affects position. The Measure pass stops at the first newline, so it returns the width of a
/// single line.
/// </summary>
private float LayoutText(uint font, float size, float x, float y, float width, StringBuilder text, SpriteFlags flags, float spacing, bool showCaret, int start, TextPass pass) {
FontMetrics metrics = layout.GetFontMetrics(font);
float widest = 0f;
float scale = size / metrics.BaseSize;
float lineHeight = metrics.LineSpacing * size;
float lineStart = x;
uint previous = 0u;
for (int i = start; i < text.Length; i++) {
// Characters are used directly as glyph ids.
uint c = text[i];
if (c < 32u || (c >= 127u && c <= 159u)) {
if (c == 10u) {
if (x - lineStart > widest) {
widest = x - lineStart;
}
x = lineStart;
y += lineHeight;
// Kerning never pairs across a line break.
previous = 0u;
if (pass == TextPass.Measure) {
return widest;
}
}
}
else {
// At the start of each line in the Draw pass, the rest of that line is measured first so it can be
// centred or right-aligned; CenterHorizontal wins over Right.
if (x == lineStart && pass == TextPass.Draw) {
float lineWidth = LayoutText(font, size, x, y, width, text, flags, spacing, false, i, TextPass.Measure);
if ((flags & SpriteFlags.CenterHorizontal) != 0) {
x += (width - lineWidth) / 2f;
}
else if ((flags & SpriteFlags.Right) != 0) {
x += width - lineWidth;
}
}
if ((flags & SpriteFlags.NoKerning) == 0 && previous != 0u) {
// Kerning is scaled by size, while the advance below is scaled by size over BaseSize.
x += metrics.GetKerning((char)previous, (char)c) * size;
}
// Example: total 10, spacing -1, size 10 and BaseSize 20 give scale 0.5 and an advance of 3.
float advance = (GetTotal(font, c) - 3f + spacing) * scale;
GetAverage(font, c);
if (pass == TextPass.Draw) {
spriteBatch.AddGlyph(c, x, y, 0f, scale);
}
previous = c;
x += advance;
}
}
// The caret is the '|' glyph, code 124. It is placed after the last character and raised using the
// heights of 'A' (65) and '|' at the current scale.
if (pass == TextPass.Draw & showCaret) {
float capHeight = (GetSpriteHeight(font, 65u) - 1f) * scale;
float barHeight = (GetSpriteHeight(font, 124u) - 1f) * scale;
float barExtra = barHeight - capHeight;
float caretShift = (GetAverage(font, 124u) - 3f) * scale - barHeight - barExtra;
y -= caretShift * 0.5f;
// On an empty line the caret is moved to the aligned position and nudged by the bar's maximum
// metric.
if (x == lineStart) {
if ((flags & SpriteFlags.CenterHorizontal) != 0) {
x += width / 2f;
}
if ((flags & SpriteFlags.Right) != 0) {
x += width;
}
x = x + (GetMaximum(font, 124u) - 1f) * scale;
}
spriteBatch.AddGlyph(124u, x, y, 0f, scale);
}
// Counts the final line, which ends without a newline.
if (x - lineStart > widest) {
widest = x - lineStart;
}
return widest;
}
private float MeasureHeight(StringBuilder text, float lineHeight) {
// Only '\n' starts a new line, so empty text still measures as one line.
float h = lineHeight;
for (int i = 0; i < text.Length; i++) {
if (text[i] == '\n') {
h += lineHeight;
}
}
return h;
}
private void DrawFlashBox(Alignment alignment, Rgba colour, float x, float y, float width, float height) {
if (flashAlpha == 60) {
flashAlpha = 80;
}
else {
flashAlpha = 60;
}
DrawGrid(x, y, width, height, Alignment.Lines, new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, flashAlpha));
DispatchLayer(alignment);
SetColor(colour);
}
public void DrawCharacter(uint font, float size, float x, float y, float width, float height, char character, SpriteFlags flags, Alignment alignment, Rgba colour) {
throw new EngineException(StringTable.Get(46860));
}
/// <summary>
/// Debug overlay of held touches, secondary slots first and then primary. Each touch gets a small
/// square at one end, a line to the other end, a full-size square there, its slot number in the
/// inverted colour (alpha kept), and its timestamp beside it. Line width is size / 8 and the small
/// square is size / 2.
/// </summary>
public void DrawFrame(float size, Rgba colour, uint font) {
float lineWidth = size / 8f;
float markerSize = size / 2f;
Rgba inverse = new Rgba(1f - colour.RedFraction, 1f - colour.GreenFraction, 1f - colour.BlueFraction, colour.AlphaFraction);
for (uint slot = 0u; slot < GetSecondaryCount(); slot++) {
StringBuilder sb = new StringBuilder();
sb.Append(slot);
if (IsUnlocked(slot)) {
TouchState touch = GetSecondaryTouch(slot);
DrawGrid(touch.EndX - markerSize / 2f, touch.EndY - markerSize / 2f, markerSize, markerSize, Alignment.Lines, colour);
DrawRing(touch.EndX, touch.EndY, touch.StartX, touch.StartY, lineWidth, Alignment.Lines, colour);
DrawGrid(touch.StartX - size / 2f, touch.StartY - size / 2f, size, size, Alignment.Lines, colour);
DrawWrappedText(font, markerSize, touch.EndX - markerSize / 2f, touch.EndY - markerSize / 2f, markerSize, markerSize, sb, SpriteFlags.CenterVertical | SpriteFlags.CenterHorizontal, Alignment.Lines, inverse, false, null);
DrawWrappedText(font, size, touch.StartX - size / 2f, touch.StartY - size / 2f, size, size, sb, SpriteFlags.CenterVertical | SpriteFlags.CenterHorizontal, Alignment.Lines, inverse, false, null);
StringBuilder timeText = new StringBuilder();
timeText.Append(touch.Timestamp);
DrawWrappedText(font, size, touch.EndX + size, touch.EndY - size / 2f, Bounds.Width, size, timeText, SpriteFlags.CenterVertical, Alignment.Quads, colour, false, null);
}
}
for (uint num = 0u; num < PrimarySlotCount; num++) {
StringBuilder sb = new StringBuilder();
sb.Append(num);
if (HasItem(num)) {
TouchState touch = GetItemIcon(num);
DrawGrid(touch.EndX - markerSize / 2f, touch.EndY - markerSize / 2f, markerSize, markerSize, Alignment.Lines, colour);
DrawRing(touch.EndX, touch.EndY, touch.StartX, touch.StartY, lineWidth, Alignment.Lines, colour);
DrawGrid(touch.StartX - size / 2f, touch.StartY - size / 2f, size, size, Alignment.Lines, colour);
DrawWrappedText(font, markerSize, touch.EndX - markerSize / 2f, touch.EndY - markerSize / 2f, markerSize, markerSize, sb, SpriteFlags.CenterVertical | SpriteFlags.CenterHorizontal, Alignment.Lines, inverse, false, null);
DrawWrappedText(font, size, touch.StartX - size / 2f, touch.StartY - size / 2f, size, size, sb, SpriteFlags.CenterVertical | SpriteFlags.CenterHorizontal, Alignment.Lines, inverse, false, null);
StringBuilder timeText = new StringBuilder();
timeText.Append(touch.Timestamp);
DrawWrappedText(font, size, touch.EndX + size, touch.EndY - size / 2f, Bounds.Width, size, timeText, SpriteFlags.CenterVertical, Alignment.Quads, colour, false, null);
}
}
}
/// <summary>
/// Writes MinUpdateInterval to the theme under the dead-zone key and returns that same value.
/// </summary>
public float DefaultDeadZone() {
GameEngine.Instance.DefaultTheme.Write(StringTable.Get(46908), GameEngine.Instance.MinUpdateInterval, true);
return GameEngine.Instance.MinUpdateInterval;
}
public float DeadZone {
get {
// Without an open profile the theme is not read, and MinUpdateInterval is returned.
if (!GameEngine.Instance.Profiles.IsOpen) {
return GameEngine.Instance.MinUpdateInterval;
}
return GameEngine.Instance.DefaultTheme.ReadInt(StringTable.Get(46908), GameEngine.Instance.MinUpdateInterval);
}
set {
// The stored value is truncated to an integer.
GameEngine.Instance.DefaultTheme.Write(StringTable.Get(46908), (int)value, true);
}
}
/// <summary>
/// DeadZone is a percentage, and the remaining range is stretched back to 0..1. Example: DeadZone
/// 20 gives a = 0.2; an input of 0.6 returns (0.6 - 0.2) / 0.8 = 0.5, and any input up to 0.2
/// returns 0.
/// </summary>
public float ApplyDeadZone(float value) {
float a = this.DeadZone * 0.01f;
if (value <= a) {
return 0f;
}
// Clamping happens after the dead-zone test. At DeadZone 100 an input above 1 reaches the b == 0
// check below and returns 0.
if (value > 1f) {
value = 1f;
}
float b = 1f - a;
if (b == 0f) {
return 0f;
}
return (value - a) / b;
}
private void EnsureAttached() {
if (!IsAttached) {
throw new EngineException(StringTable.Get(46929));
}
}
private bool IsPrimarySlot(uint slot) {
return slot < PrimarySlotCount;
}
private bool IsSecondarySlot(uint slot) {
return slot < SecondarySlotCount;
}
/// <summary>
/// Example: with the default bounds (Left -100, Width 200), 0.25 maps to -50.
/// </summary>
private float ToScreenX(float value) {
return Bounds.Left + value * Bounds.Width;
}
private float ToScreenY(float value) {
return Bounds.Top + value * Bounds.Height;
}
protected abstract float NormalizedX { get; }
protected abstract float NormalizedY { get; }
protected abstract void SetColor(Rgba colour);
/// <summary>
/// Any alignment other than the four listed throws EngineException.
/// </summary>
protected void DispatchLayer(Alignment layer) {
switch (layer) {
case Alignment.Lines:
BeginLines();
break;
case Alignment.Quads:
BeginQuads();
break;
case Alignment.Triangles:
BeginTriangles();
break;
case Alignment.Glyphs:
BeginGlyphs();
break;
default:
throw new EngineException(StringTable.Get(46745));
}
}
protected abstract void BeginLines();
protected abstract void BeginQuads();
protected abstract void BeginTriangles();
protected abstract void BeginGlyphs();
/// <summary>
/// Animator is created before LayoutEngine receives this. ValueTween assigns its handler only after
/// its initial Shrink, so OnValueChanged is not called during construction.
/// </summary>
internal GameRenderer() {
Animator = new ValueTween(new ValueTween.ChangeHandler(OnValueChanged));
layout = new LayoutEngine(this);
for (int i = 0; i < primarySlots.Length; i++) {
primarySlots[i] = default(TouchSlot);
}
for (int j = 0; j < secondarySlots.Length; j++) {
secondarySlots[j] = default(TouchSlot);
}
spawnCallback = new SpawnCallback(DrawDefaultCursor);
// Creates exactly four medals, one per index 0 to 3, which bounds IsCollected and GetMedal.
for (uint num = 0u; num < 4u; num++) {
medals.Add(Services.CreateMedal(num));
}
}
public void ResetLayout() {
// The old engine is disposed before it is replaced, and LayoutVersion then comes from the new one.
layout.Dispose();
layout = new LayoutEngine(this);
}
/// <summary>
/// Disposes the engine but keeps the reference; ResetLayout is what installs a fresh one.
/// </summary>
public void Release() {
layout.Dispose();
}
public uint LayoutVersion {
get {
return layout.LayoutVersion;
}
}
public long FrameNumber {
get {
return frameNumber;
}
}
static GameRenderer() {
}
#region tBaseFields
internal abstract void Initialize(Activity activity, View view, bool primaryOption, GameScreen screen, bool secondaryOption, string firstText, string secondText);
internal abstract AndroidGameView GameView { get; }
internal abstract bool IsSurfaceReady { get; }
internal abstract bool IsPaused { set; }
internal abstract void OnValueChanged();
internal abstract bool IsAttached { get; }
internal abstract void Resume();
internal abstract GameRenderer.NamePair[] NamePairs { get; }
public abstract void UpdateInput();
public abstract void UpdateInput(bool force);
public abstract IInventory Display { get; }
public abstract int ScalePercent { get; set; }
public abstract void ResetScale();
public abstract void Clear();
public abstract void SetKeyboardVisible(bool visible);
public abstract void Recycle();
public abstract void Submit(Rgb colour);
public abstract void SetClip(float x, float y, float width, float height);
public abstract void Flush();
public abstract void DrawGrid(float x, float y, float width, float height, Alignment alignment, Rgba colour);
public abstract void DrawGrid(float x, float y, float width, float height, Alignment alignment, Rgba topLeft, Rgba topRight, Rgba bottomLeft, Rgba bottomRight);
public abstract void DrawStrip(float x, float y, float width, float height, Rgb colour, float alpha);
public abstract void DrawRing(float x1, float y1, float x2, float y2, float thickness, Alignment alignment, Rgba colour);
public abstract string GetButtonName(ButtonCode button);
public abstract bool IsButtonDown(ButtonCode button);
public abstract float GetButtonTime(ButtonCode button);
public abstract bool WasButtonPressed(ButtonCode button);
public abstract bool IsAlive { get; }
protected ValueTween Animator;
private long frameNumber;
private SpawnCallback spawnCallback;
private uint cursorSprite;
private Alignment cursorAlignment;
private LayoutEngine layout;
/// <summary>
/// Primary slot arrays and loops are sized by these two constants, which also bound every slot
/// index check.
/// </summary>
protected const uint PrimarySlotCount = 2u;
protected const uint SecondarySlotCount = 10u;
private uint cursorSheet = 2000000u;
private float cursorScale = 1f;
private Rgba cursorColour = new Rgba(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
private SpriteBatch spriteBatch = new SpriteBatch(StringTable.Get(46696), 40u, false);
private TouchSlot[] primarySlots = new TouchSlot[PrimarySlotCount];
private TouchSlot[] secondarySlots = new TouchSlot[SecondarySlotCount];
private List<IMedalData> medals = new List<IMedalData>();
private NullEntry nullMedal = new NullEntry();
/// <summary>
/// Shared across all renderers because it is static.
/// </summary>
private static byte flashAlpha;
#endregion
internal struct NamePair
{
public string Key;
public string Value;
public NamePair(string key, string value)
{
Key = key;
Value = value;
}
}
/// <summary>
/// Draw places glyphs and applies alignment, Measure returns only the first line's width, and Width
/// returns the widest line without drawing.
/// </summary>
private enum TextPass {
Draw,
Measure,
Width
}
}
/// <summary>
/// Links a horizontal range (min to max) to a vertical one (targetMin to targetMax). Whichever was
/// set last through Grow or Shrink drives the other, using the unit ratio and a pivot that splits
/// the derived span around 0.
/// </summary>
internal class ValueTween : IBounds {
internal delegate void ChangeHandler();
private ValueTween.ChangeHandler changeHandler;
private bool rangeDriven;
private float min;
private float targetMin;
private float sourceUnits = 1f;
private float targetUnits = 1f;
private float anchor = 0.5f;
private float max = 1f;
private float targetMax = 1f;
internal ValueTween(ValueTween.ChangeHandler handler) {
Shrink(-100f, 100f, 0.5f);
changeHandler = handler;
}
/// <summary>
/// Zero units become 1 so the ratios in Grow and Shrink never divide by zero. The ranges are
/// rebuilt from whichever side drove last.
/// </summary>
internal void SetUnits(float source, float target) {
if (source == 0f) {
source = 1f;
}
if (target == 0f) {
target = 1f;
}
sourceUnits = source;
targetUnits = target;
if (rangeDriven) {
Grow(min, max, anchor);
} else {
Shrink(targetMin, targetMax, anchor);
}
}
/// <summary>
/// The horizontal range is kept as given and the vertical one is derived. Example: Grow(0, 320,
/// 0.5) with units 1 and 0.75 gives a span of 240, so Top is -120 and Bottom is 120.
/// </summary>
public void Grow(float from, float to, float pivot) {
rangeDriven = true;
anchor = pivot;
min = from;
max = to;
float span = Math.Abs(to - from);
float scaledSpan = targetUnits / sourceUnits * span;
targetMin = -pivot * scaledSpan;
targetMax = (1f - pivot) * scaledSpan;
if (changeHandler != null) {
changeHandler();
}
}
/// <summary>
/// The vertical range is kept as given and the horizontal one is derived with the inverse ratio.
/// Example: the constructor's Shrink(-100, 100, 0.5) with units 1 gives Left -100 and Right 100.
/// </summary>
public void Shrink(float from, float to, float pivot) {
rangeDriven = false;
anchor = pivot;
targetMin = from;
targetMax = to;
float span = Math.Abs(to - from);
float scaledSpan = sourceUnits / targetUnits * span;
min = -pivot * scaledSpan;
max = (1f - pivot) * scaledSpan;
if (changeHandler != null) {
changeHandler();
}
}
public float Left {
get {
return min;
}
}
public float Right {
get {
return max;
}
}
public float Top {
get {
return targetMin;
}
}
public float Bottom {
get {
return targetMax;
}
}
public float CenterX {
get {
return min + (max - min)/2f;
}
}
public float CenterY {
get {
return targetMin + (targetMax - targetMin)/2f;
}
}
/// <summary>
/// Uses Abs because Grow and Shrink store reversed ranges as given.
/// </summary>
public float Width {
get {
return Math.Abs(max - min);
}
}
public float Height {
get {
return Math.Abs(targetMax - targetMin);
}
}
/// <summary>
/// The box grows by margin on all sides, and points exactly on the edge count as inside.
/// </summary>
public bool Contains(float x, float y, float margin)
{
if (x > Right + margin)
{
return false;
}
if (y > Bottom + margin)
{
return false;
}
if (x < Left - margin)
{
return false;
}
if (y < Top - margin)
{
return false;
}
return true;
}
/// <summary>
/// The two corners may come in any order; they are normalized to a top-left corner with positive
/// size first.
/// </summary>
public bool Intersects(float x1, float y1, float x2, float y2, float margin)
{
float left;
float width;
if (x1 < x2)
{
left = x1;
width = x2 - x1;
}
else
{
left = x2;
width = x1 - x2;
}
float top;
float height;
if (y1 < y2)
{
top = y1;
height = y2 - y1;
}
else
{
top = y2;
height = y1 - y2;
}
return OverlapsWithMargin(left, top, width, height, margin);
}
/// <summary>
/// Comparisons are strict, so rectangles that only touch an edge count as overlapping.
/// </summary>
public bool Overlaps(float x, float y, float width, float height)
{
if (x > Right)
{
return false;
}
if (y > Bottom)
{
return false;
}
if (x + width < Left)
{
return false;
}
if (y + height < Top)
{
return false;
}
return true;
}
public bool OverlapsWithMargin(float x, float y, float width, float height, float margin)
{
if (x > Right + margin)
{
return false;
}
if (y > Bottom + margin)
{
return false;
}
if (x + width < Left - margin)
{
return false;
}
if (y + height < Top - margin)
{
return false;
}
return true;
}
}
/// <summary>
/// Holds one touch in input units, with its origin, current position and the first and latest
/// times. Values are zero after Reset.
/// </summary>
internal struct TouchSlot {
private bool isActive;
private float currentX;
private float currentY;
private long lastTime;
private long startTime;
private float originX;
private float originY;
public void Start(float x, float y, long time) {
isActive = true;
currentX = x;
currentY = y;
lastTime = time;
startTime = time;
originX = x;
originY = y;
}
/// <summary>
/// Moves are ignored until Start, so stray moves cannot revive a released slot.
/// </summary>
public void Move(float x, float y, long time) {
if(!isActive) return;
currentX = x;
currentY = y;
lastTime = time;
}
public void Update(long time) {
if(!isActive) return;
lastTime = time;
}
public void Reset() {
isActive = false;
currentX = 0f;
currentY = 0f;
lastTime = 0L;
startTime = 0L;
originX = 0f;
originY = 0f;
}
public bool IsActive {
get {
return isActive;
}
}
public float CurrentX {
get {
return currentX;
}
}
public float CurrentY {
get {
return currentY;
}
}
/// <summary>
/// Never negative, and 0 when no later time has been recorded since Start.
/// </summary>
public long Duration {
get {
if(lastTime <= startTime) return 0L;
return lastTime - startTime;
}
}
public float OriginX {
get {
return originX;
}
}
public float OriginY {
get {
return originY;
}
}
}
