/// <summary>
/// Draws the icons of an editor toolbar and turns drag gestures into placements of level objects.
/// Plain buttons draw line art with the renderer's DrawSegment and DrawDot inside a frame from
/// DrawFrame. GetBrightness sets their brightness from the pointer highlight and fades it with the
/// screen's transition fraction. Tool controls derived from ScoreControlBase implement
/// IDrawableElement: DrawLabel marks the pointer, DrawWithAction previews the dragged area with a
/// readout of its width, height and diagonal, and CreateAction passes a PendingPlacement's Place
/// and Remove methods to DocumentHost.Execute. SwitchingControl forwards those three calls to the
/// selected tool, and several previews share one static sprite batch opened with Begin and flushed
/// with End.
/// </summary>
internal class ToolbarIcons {
	private const float LineWidth = 10f;
	private const float DotSize = 12.5f;
	private const float HighlightGrowth = 0.1f;
	/// <summary>
	/// One static sprite batch that several controls here draw through for previews and overlays.
	/// Each use opens it with Begin, draws into it through the renderer or the render context, and
	/// passes the result to the caller's sprites with End. Since it is shared, a new user should
	/// finish its Begin and End pair before another control starts its own.
	/// </summary>
	private static SpriteBatch sharedBatch = new SpriteBatch(StringTable.Get(3137), 10u, false);
	/// <summary>
	/// Brightness used by the line-art icons: 0.65 at rest, rising to 1.0 at full highlight, before
	/// the transition factor. A highlight of 50 gives 0.65 + 0.5 × 0.35 = 0.825.
	/// </summary>
	private static float GetLineBrightness(UiScreen screen, float highlight)
	{
		return GetBrightness(screen, highlight, 0.65f, 0.35f);
	}
	/// <summary>
	/// Maps a 0 to 100 highlight percentage linearly from baseLevel to baseLevel + range, then
	/// multiplies by the screen's TransitionFraction so the icons fade with the screen. With base
	/// 0.7, range 0.3, highlight 100 and a fraction of 0.5, the result is (0.7 + 0.3) × 0.5 = 0.5.
	/// A fraction of zero gives zero brightness whatever the highlight.
	/// </summary>
	private static float GetBrightness(UiScreen screen, float highlight, float baseLevel, float range)
	{
		return (baseLevel + highlight / 100f * range) * screen.TransitionFraction;
	}
	/// <summary>
	/// Draws a rectangle inset 10% from each side of the control bounds, with dots on its corners,
	/// then up to two fills. The frame lines are dimmed to 75% of brightness when selected and to
	/// 12.5% otherwise, so an unselected frame stays faint behind the icon. For a 24×24 control at
	/// (0, 0) the rectangle runs from (2.4, 2.4) to (21.6, 21.6).
	/// </summary>
	private static void DrawFrame(SpriteBatch batch, float x, float y, float width, float height, float brightness, float highlight, bool selected = false)
	{
		// Taken before brightness is dimmed below, so the selection fill is 20% of the full
		// brightness whichever branch runs; with brightness 1.0 its alpha is 0.2.
		float selectedAlpha = brightness * 0.2f;
		if (selected)
		{
			brightness *= 0.75f;
		}
		else
		{
			brightness *= 0.125f;
		}
		ResultsOverlay renderer = GameSession.Instance.Renderer;
		float left = x + width * 0.1f;
		float right = x + width * 0.9f;
		float top = y + height * 0.1f;
		float bottom = y + height * 0.9f;
		// The four edges go clockwise from the top-left corner, and the corner dots are drawn
		// after them at the same points.
		renderer.DrawSegment(batch, left, top, right, top, brightness);
		renderer.DrawSegment(batch, right, top, right, bottom, brightness);
		renderer.DrawSegment(batch, right, bottom, left, bottom, brightness);
		renderer.DrawSegment(batch, left, bottom, left, top, brightness);
		renderer.DrawDot(batch, left, top, brightness);
		renderer.DrawDot(batch, right, top, brightness);
		renderer.DrawDot(batch, left, bottom, brightness);
		renderer.DrawDot(batch, right, bottom, brightness);
		// Hover tint whose alpha grows from 0 to 0.1 as the highlight runs to 100; at zero
		// highlight no rectangle is written.
		if (highlight > 0f)
		{
			batch.WriteRect(7u, left, top, right - left, bottom - top, new Rgba(0.5f, 1f, 1f, highlight / 100f * 0.1f));
		}
		// The selection fill is written after the hover tint, over the same inner rectangle.
		if (selected)
		{
			batch.WriteRect(7u, left, top, right - left, bottom - top, new Rgba(1f, 1f, 1f, selectedAlpha));
		}
	}
	/// <summary>
	/// Contract for tools that act on a drag in the document. DrawLabel draws a mark at a point,
	/// DrawWithAction previews the gesture while it is in progress, and CreateAction commits it
	/// through the host. ScoreControlBase and SwitchingControl implement it.
	/// </summary>
	public interface IDrawableElement
	{
		void DrawLabel(IRenderContext context, ISpriteBatch sprites, float x, float y);

		void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch);

		void CreateAction(IRenderContext context, DocumentHost host, TouchState touch);
	}
	/// <summary>
	/// Square button of the narrow panel size that shows a single sprite, scaled to the control
	/// height and centred.
	/// </summary>
	public class SpriteIconButton : ControlBase
	{
		/// <summary>
		/// Sprite drawn by this button and measured for its height on each draw.
		/// </summary>
		private uint spriteId;

		public SpriteIconButton(float x, float y, uint tooltipId, uint sprite) : base(x, y, PanelLayout.NarrowSize, PanelLayout.NarrowSize, tooltipId)
		{
			spriteId = sprite;
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
		{
			// A height of zero is replaced by one, so the division that follows never divides by
			// zero; such a sprite is then drawn at a scale equal to Height.
			float spriteHeight = GameEngine.Instance.GameInterface.GetSpriteHeight(parentPanelForm.ClipMask, spriteId);
			if (spriteHeight == 0f)
			{
				spriteHeight = 1f;
			}
			// Scale fits the sprite to the control height, then grows by up to 10% with highlight:
			// a 48-high sprite in a 24-high control gets 0.5, and at highlight 50 that becomes 0.5
			// × 1.05 = 0.525.
			float scale = Height / spriteHeight;
			// Brightness runs from 0.75 at rest to 1.0 at full highlight, used as the colour of
			// the sprite.
			Rgba color = new Rgba(ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.75f, 0.25f));
			scale *= 1f + pointerOverHighlightPercentage / 100f * 0.1f;
			// Drawn at the control centre with no rotation.
			batcher.WriteSprite(spriteId, controlAbsoluteX + Width / 2f, controlAbsoluteY + Height / 2f, 0f, scale, color);
		}
	}
	/// <summary>
	/// Text-only button whose width is measured from its text, so the text fits inside it; all of
	/// its drawing happens in DrawOverlay.
	/// </summary>
	public class CountedIconButton : ControlBase
	{
		private uint textId;
		private const float TextScale = 0.65f;
		private const float HighlightGrowth = 0.1f;

		/// <summary>
		/// Width comes from MeasureWidth at the narrow panel size, which is also used as the
		/// height.
		/// </summary>
		public CountedIconButton(float x, float y, uint text) : base(x, y, MeasureWidth(PanelLayout.NarrowSize, text), PanelLayout.NarrowSize)
		{
			textId = text;
		}
		/// <summary>
		/// Measures the text at 0.65 of the height times 1.1, the size it reaches at full highlight
		/// in DrawOverlay, so the enlarged text still fits the width. A height of 20 measures the
		/// text at 14.3.
		/// </summary>
		private static float MeasureWidth(float height, uint text)
		{
			return GameEngine.Instance.GameInterface.MeasureText(2u, height * 0.65f * 1.1f, text, default(float?));
		}

		/// <summary>
		/// Nothing is drawn in the base pass; the text comes only from DrawOverlay.
		/// </summary>
		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
		{
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight)
		{
			Rgba color = new Rgba(ToolbarIcons.GetBrightness(screen, highlight, 0.75f, 0.25f));
			// Text size uses the same 0.65 ratio as MeasureWidth and grows by up to 10% with
			// highlight, so a height of 20 gives 13 at rest and 14.3 at full highlight.
			float textSize = Height * 0.65f;
			textSize *= 1f + highlight / 100f * 0.1f;
			// The text is wrapped into the full control box and centred there.
			sprites.DrawWrapped(2u, textSize, x, y, Width, Height, textId, SpriteFlags.MiddleCenter, Alignment.TopLeft, color, default(float?));
		}
	}
	/// <summary>
	/// Toggle-sized button pinned to x = 0 that draws a vertical bar and a left-pointing chevron
	/// inside the shared frame.
	/// </summary>
	public class ChevronLeftButton : ControlBase
	{
		public ChevronLeftButton(float y) : base(0f, y, PanelLayout.ToggleSize, PanelLayout.ToggleSize, 193u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			// Brightness runs from 0.65 to 1.0 with highlight and is used for both the frame and
			// the glyph.
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.65f, 0.35f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, Width, Height, brightness, pointerOverHighlightPercentage, false);
			// The origin moves to the control centre, and the glyph is laid out on 70% of the
			// width so it stays inside the frame's 10% inset.
			controlAbsoluteX += Width * 0.5f;
			controlAbsoluteY += Height * 0.5f;
			// With a width of 20 the size is 14: bar at centre − 2.8, chevron tip at centre −
			// 1.75, tail at centre + 2.8, and the glyph spans 3.5 above and below the centre.
			float size = 0.7f * Width;
			float barX = controlAbsoluteX - 0.2f * size;
			float tipX = controlAbsoluteX - 0.125f * size;
			float tailX = controlAbsoluteX + 0.2f * size;
			float topY = controlAbsoluteY - 0.25f * size;
			float bottomY = controlAbsoluteY + 0.25f * size;
			// Bar first; the two strokes from the top and bottom of the tail meet at the tip on
			// the centre line to form the chevron.
			renderer.DrawSegment(batcher, barX, topY, barX, bottomY, brightness);
			renderer.DrawSegment(batcher, tailX, topY, tipX, controlAbsoluteY, brightness);
			renderer.DrawSegment(batcher, tailX, bottomY, tipX, controlAbsoluteY, brightness);
		}
	}
	/// <summary>
	/// Toggle-sized button pinned to x = 0 that draws two vertical bars inside the shared frame.
	/// </summary>
	public class PauseButton : ControlBase
	{
		public PauseButton(float y) : base(0f, y, PanelLayout.ToggleSize, PanelLayout.ToggleSize, 194u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.65f, 0.35f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, Width, Height, brightness, pointerOverHighlightPercentage, false);
			controlAbsoluteX += Width * 0.5f;
			controlAbsoluteY += Height * 0.5f;
			// Glyph laid out on 70% of the width, as in ChevronLeftButton, so it fits inside the
			// frame.
			float size = 0.7f * Width;
			// Bars sit 12.5% of the glyph size either side of the centre and span a quarter of it
			// above and below; a width of 20 gives bars at ±1.75 running from −3.5 to +3.5.
			float leftX = controlAbsoluteX - 0.125f * size;
			float rightX = controlAbsoluteX + 0.125f * size;
			float topY = controlAbsoluteY - 0.25f * size;
			float bottomY = controlAbsoluteY + 0.25f * size;
			renderer.DrawSegment(batcher, leftX, topY, leftX, bottomY, brightness);
			renderer.DrawSegment(batcher, rightX, topY, rightX, bottomY, brightness);
		}
	}
	/// <summary>
	/// Base of the drag tools: a 24×24 radio button that implements IDrawableElement with an empty
	/// default label and abstract preview and commit. Subclasses call DrawValueText from their
	/// previews to show the size of the dragged area.
	/// </summary>
	public abstract class ScoreControlBase : RadioButton, ToolbarIcons.IDrawableElement
	{
		/// <summary>
		/// Reused builder for the size readout, cleared and refilled on each call to DrawValueText.
		/// </summary>
		private System.Text.StringBuilder valueText = new System.Text.StringBuilder(21);

		public ScoreControlBase(float x, float y, uint tooltipId) : base(x, y, 24f, 24f, tooltipId)
		{
		}

		public virtual void DrawLabel(IRenderContext context, ISpriteBatch sprites, float x, float y)
		{
		}

		public abstract void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch);

		public abstract void CreateAction(IRenderContext context, DocumentHost host, TouchState touch);
		/// <summary>
		/// Formats width, height and their diagonal into the reused builder with a format string
		/// from the string table, and draws it in small white text offset 1.5 right and 5.5 up from
		/// the given point. A 3 by 4 drag reports a diagonal of 5. The 1000 by 1000 box leaves the
		/// text room without wrapping at normal lengths.
		/// </summary>
		protected void DrawValueText(ISpriteBatch sprites, float x, float y, float width, float height)
		{
			float length = (float)System.Math.Sqrt(width * width + height * height);
			// Setting the length to zero empties the builder while keeping its buffer for the next
			// frame.
			valueText.Length = 0;
			valueText.AppendFormat(StringTable.Get(3198), width, height, length);
			sprites.DrawWrappedText(2u, 5f, x + 1.5f, y - 5.5f, 1000f, 1000f, valueText, SpriteFlags.TopLeft, Alignment.TopLeft, new Rgba((byte)255, (byte)255, (byte)255, (byte)255), false, default(float?));
		}
	}
	/// <summary>
	/// Tool whose commit passes a status to the host's ApplySelection. The status starts from the
	/// constructor value, and while key 1, 2 or 3 is held the label and the commit use the status
	/// that key selects.
	/// </summary>
	public class SignalLabelControl : ToolbarIcons.ScoreControlBase
	{
		/// <summary>
		/// Status given at construction; DrawOverlay shows it and CurrentStatus falls back to it
		/// when no number key is down.
		/// </summary>
		private LevelStatus status;
		/// <summary>
		/// Reused builder for the status text shared by DrawLabel and DrawOverlay, rebuilt by
		/// UpdateStatusText before each draw.
		/// </summary>
		private System.Text.StringBuilder statusText = new System.Text.StringBuilder(3);

		public SignalLabelControl(float x, float y, LevelStatus initialStatus) : base(x, y, GetSpriteId(initialStatus))
		{
			status = initialStatus;
		}
		/// <summary>
		/// Picks the id passed to the base constructor from the starting status; any value outside
		/// the four named cases falls back to the same id as Single.
		/// </summary>
		private static uint GetSpriteId(LevelStatus value)
		{
			switch (value)
			{
			case LevelStatus.Single:
				return 109u;
			case LevelStatus.Toggle:
				return 110u;
			case LevelStatus.On:
				return 111u;
			case LevelStatus.Off:
				return 112u;
			default:
				return 109u;
			}
		}

		/// <summary>
		/// Uses the status read now, so holding a number key changes the label on the next frame.
		/// Single adds no text and leaves the label empty.
		/// </summary>
		public override void DrawLabel(IRenderContext context, ISpriteBatch sprites, float x, float y)
		{
			UpdateStatusText(CurrentStatus);
			// Text height is 2.5% of the sprite bounds' height. The 1000-high box starts 500 above
			// y, so middle-left placement centres the line vertically on y, 3.5 to its right.
			sprites.DrawWrappedText(2u, sprites.Bounds.Height * 0.025f, x + 3.5f, y - 500f, 1000f, 1000f, statusText, SpriteFlags.MiddleLeft, Alignment.Center, new Rgba((byte)64, (byte)255, (byte)255, (byte)255), false, default(float?));
		}

		/// <summary>
		/// Draws a triangle with dots on its corners at fixed fractions of the control, then the
		/// shared frame, passing on whether the button is selected.
		/// </summary>
		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			// Two corners on the vertical line at 33% across, at 25% and 75% down, and a third at
			// 66% across and 60% down; for a 24×24 control that is (7.92, 6), (7.92, 18) and
			// (15.84, 14.4).
			float topX = controlAbsoluteX + controlWidth * 0.33f;
			float topY = controlAbsoluteY + controlHeight * 0.25f;
			float bottomX = controlAbsoluteX + controlWidth * 0.33f;
			float bottomY = controlAbsoluteY + controlHeight * 0.75f;
			float tipX = controlAbsoluteX + controlWidth * 0.66f;
			float tipY = controlAbsoluteY + controlHeight * 0.6f;
			renderer.DrawSegment(batcher, topX, topY, bottomX, bottomY, brightness);
			renderer.DrawSegment(batcher, bottomX, bottomY, tipX, tipY, brightness);
			renderer.DrawSegment(batcher, tipX, tipY, topX, topY, brightness);
			renderer.DrawDot(batcher, topX, topY, brightness);
			renderer.DrawDot(batcher, bottomX, bottomY, brightness);
			renderer.DrawDot(batcher, tipX, tipY, brightness);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		/// <summary>
		/// Unlike DrawLabel this shows the stored status rather than the keys, so the button text
		/// does not change while a number key is held.
		/// </summary>
		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			UpdateStatusText(status);
			// Text a quarter of the control height, placed in the middle half of the width; alpha
			// scales from 70% at rest to 100% at full highlight.
			sprites.DrawWrappedText(2u, Height * 0.25f, x + Width * 0.25f, y + Height * 0.1f, Width * 0.5f, Height * 0.8f, statusText, SpriteFlags.BottomLeft, Alignment.TopLeft, new Rgba((byte)64, (byte)255, (byte)255, (byte)255).ScaleAlphaPercent(70f + 0.3f * highlight), false, default(float?));
		}

		/// <summary>
		/// Clears the shared builder, then writes the text for Toggle, On or Off; Single and any
		/// other value leave it empty.
		/// </summary>
		private void UpdateStatusText(LevelStatus value)
		{
			statusText.Length = 0;
			switch (value)
			{
			case LevelStatus.Toggle:
				statusText.Append(StringTable.Get(3229));
				break;
			case LevelStatus.On:
				statusText.Append(StringTable.Get(3225));
				break;
			case LevelStatus.Off:
				statusText.Append(StringTable.Get(3227));
				break;
			}
		}

		/// <summary>
		/// The host draws the selection line for the gesture, then the size readout is placed at
		/// the gesture's start point.
		/// </summary>
		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			host.DrawSelectionLine(context, sprites, touch);
			DrawValueText(sprites, touch.StartX, touch.StartY, touch.Width, touch.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			// The status is read when the commit happens, so a number key still held at that
			// moment decides the status applied.
			host.ApplySelection(context, touch, CurrentStatus);
		}

		/// <summary>
		/// Checks keys 1, 2 and 3 in that order, each on the main row or the keypad, so if several
		/// are held the lowest number wins; with none held it returns the stored status.
		/// </summary>
		private LevelStatus CurrentStatus
		{
			get
			{
				if (GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Key1) || GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Keypad1))
				{
					return LevelStatus.Toggle;
				}
				if (GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Key2) || GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Keypad2))
				{
					return LevelStatus.On;
				}
				if (GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Key3) || GameEngine.Instance.GameSurface.IsButtonDown(ButtonCode.Keypad3))
				{
					return LevelStatus.Off;
				}
				return status;
			}
		}
	}
	/// <summary>
	/// 24×24 button that draws only the shared frame in the base pass and a short text label in the
	/// overlay.
	/// </summary>
	public class BadgeControl : ControlBase
	{
		/// <summary>
		/// Label text filled once in the constructor from BuildLabel and not refreshed afterwards.
		/// </summary>
		private System.Text.StringBuilder badgeText = new System.Text.StringBuilder(3);

		public BadgeControl(float x, float y) : base(x, y, 24f, 24f, 113u)
		{
			badgeText.Append(GameEngine.Instance.Texts.BuildLabel(108u));
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			_ = GameSession.Instance.Renderer;
			// Brightness from the line-art preset, 0.65 to 1.0 with highlight, for the frame only.
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight)
		{
			// Text a fifth of the control height, centred in the control; alpha scales from 70% at
			// rest to 100% at full highlight.
			sprites.DrawWrappedText(2u, Height * 0.2f, x, y, Width, Height, badgeText, SpriteFlags.MiddleCenter, Alignment.TopLeft, new Rgba((byte)64, (byte)255, (byte)255, (byte)255).ScaleAlphaPercent(70f + 0.3f * highlight), false, default(float?));
		}
	}
	/// <summary>
	/// Radio group that acts as one IDrawableElement by forwarding each of its three calls to its
	/// selected tool.
	/// </summary>
	public class SwitchingControl : RadioGroup, ToolbarIcons.IDrawableElement
	{
		public SwitchingControl(float y) : base(0f, y, 24f, 24f)
		{
		}

		/// <summary>
		/// When nothing is selected, or the selected child is not a ScoreControlBase, the as-cast
		/// yields null and no label is drawn.
		/// </summary>
		public void DrawLabel(IRenderContext context, ISpriteBatch sprites, float x, float y)
		{
			ToolbarIcons.ScoreControlBase selected = FindSelected() as ToolbarIcons.ScoreControlBase;
			if (selected != null)
			{
				selected.DrawLabel(context, sprites, x, y);
			}
		}

		/// <summary>
		/// Forwards the preview to the selected tool; with no matching selection nothing is drawn.
		/// </summary>
		public void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.ScoreControlBase selected = FindSelected() as ToolbarIcons.ScoreControlBase;
			if (selected != null)
			{
				selected.DrawWithAction(context, sprites, host, touch);
			}
		}

		/// <summary>
		/// Forwards the commit to the selected tool; with no matching selection the gesture creates
		/// nothing.
		/// </summary>
		public void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.ScoreControlBase selected = FindSelected() as ToolbarIcons.ScoreControlBase;
			if (selected != null)
			{
				selected.CreateAction(context, host, touch);
			}
		}

		/// <summary>
		/// Draws the group's outline at 35% of the line-art brightness: top, bottom and left edges,
		/// short diagonals out from the two right corners, and vertical rails from their ends to
		/// the top and bottom of the game bounds. The right edge between the two corners is not
		/// drawn.
		/// </summary>
		public override void DrawGroup(UiScreen screen, SpriteBatch batch, float x, float y, float highlight, float width, float height, bool selected)
		{
			float brightness = ToolbarIcons.GetLineBrightness(screen, highlight) * 0.35f;
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			// The offset is 10% of the width; with width 24 each diagonal runs 2.4 right and 2.4
			// outward from its corner before the rail starts.
			float offset = width * 0.1f;
			float left = x + width * 0.1f;
			float right = x + width * 0.9f;
			float top = y + height * 0.1f;
			float bottom = y + height * 0.9f;
			renderer.DrawSegment(batch, left, top, right, top, brightness);
			renderer.DrawSegment(batch, right, bottom, left, bottom, brightness);
			renderer.DrawSegment(batch, left, top, left, bottom, brightness);
			renderer.DrawSegment(batch, right, top, right + offset, top - offset, brightness);
			renderer.DrawSegment(batch, right, bottom, right + offset, bottom + offset, brightness);
			renderer.DrawSegment(batch, right + offset, top - offset, right + offset, GameEngine.Instance.Game.Bounds.Top, brightness);
			renderer.DrawSegment(batch, right + offset, bottom + offset, right + offset, GameEngine.Instance.Game.Bounds.Bottom, brightness);
			// Dots mark the four corners of the inner outline and the two outer ends of the
			// diagonals where the rails begin.
			renderer.DrawDot(batch, left, top, brightness);
			renderer.DrawDot(batch, right, top, brightness);
			renderer.DrawDot(batch, left, bottom, brightness);
			renderer.DrawDot(batch, right, bottom, brightness);
			renderer.DrawDot(batch, right + offset, top - offset, brightness);
			renderer.DrawDot(batch, right + offset, bottom + offset, brightness);
		}

		/// <summary>
		/// The group draws nothing in the overlay pass.
		/// </summary>
		public override void DrawGroupOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool selected)
		{
		}
	}
	/// <summary>
	/// Base for tools whose button overlay, preview and pointer label are built from the sprite ids
	/// and tint supplied by the subclass. Subclasses also supply OuterSize and InnerSize and their
	/// own CreateAction.
	/// </summary>
	public abstract class PortControlBase : ToolbarIcons.ScoreControlBase
	{
		public PortControlBase(float x, float y, uint tooltipId) : base(x, y, tooltipId)
		{
		}

		/// <summary>
		/// Only tools with an overlay sprite show a pointer label: that sprite at size 12.5,
		/// centred on the point, in the tool's tint at alpha 192 of 255, about 75%.
		/// </summary>
		public override void DrawLabel(IRenderContext context, ISpriteBatch sprites, float x, float y)
		{
			if (OverlayId.HasValue)
			{
				sprites.DrawSprite(6u, OverlayId.Value, x, y, 12.5f, Alignment.Center, new Rgba(Tint, (byte)192));
			}
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			// Brightness runs from 0.7 at rest to 1.0 at full highlight, the same preset as the
			// overlay.
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		/// <summary>
		/// Draws SpriteId with DrawAligned between (32%, 32%) and (68%, 68%) of the control, then,
		/// for tools with an overlay sprite, that sprite on each of the two points. All parts use
		/// the tool's tint with the highlight brightness as alpha.
		/// </summary>
		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			float left = x + width * 0.32f;
			float top = y + height * 0.32f;
			float right = x + width * 0.68f;
			float bottom = y + height * 0.68f;
			sprites.DrawAligned(6u, SpriteId, left, top, right, bottom, 10f, Alignment.Center, new Rgba(Tint.RedFraction, Tint.GreenFraction, Tint.BlueFraction, brightness));
			if (OverlayId.HasValue)
			{
				sprites.DrawSprite(6u, OverlayId.Value, left, top, 12.5f, Alignment.Center, new Rgba(Tint.RedFraction, Tint.GreenFraction, Tint.BlueFraction, brightness));
				sprites.DrawSprite(6u, OverlayId.Value, right, bottom, 12.5f, Alignment.Center, new Rgba(Tint.RedFraction, Tint.GreenFraction, Tint.BlueFraction, brightness));
			}
		}

		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			// The touch is converted with ToScreen before drawing; the readout below is placed at
			// the raw start point but reports the converted width and height.
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// A half-alpha pass of sprite 7 at FixedValues.Setting17 is drawn first and a
			// full-alpha pass of the tool's own sprite after it, both from the converted end point
			// to the start point.
			context.DrawSprite(ToolbarIcons.sharedBatch, 7u, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, FixedValues.Setting17, new Rgba(Tint.RedFraction, Tint.GreenFraction, Tint.BlueFraction, 0.5f));
			context.DrawSprite(ToolbarIcons.sharedBatch, SpriteId, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, 10f, new Rgba(Tint.RedFraction, Tint.GreenFraction, Tint.BlueFraction, 1f));
			// End passes the shared batch's content into the caller's sprites before the text
			// readout is added.
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		/// <summary>
		/// Sprite drawn by DrawOverlay and in the drag preview.
		/// </summary>
		public abstract uint SpriteId
		{
			get;
		}

		public abstract float OuterSize
		{
			get;
		}

		/// <summary>
		/// A null value means the tool has no overlay sprite, which turns off both the pointer
		/// label and the end markers on the button.
		/// </summary>
		public abstract uint? OverlayId
		{
			get;
		}

		public abstract float InnerSize
		{
			get;
		}

		/// <summary>
		/// Colour used for the button sprite, its markers and the preview.
		/// </summary>
		public abstract Rgb Tint
		{
			get;
		}
	}
	/// <summary>
	/// White port tool whose commit adds a Segment running from the drag's end point to its start
	/// point, registered as a wire.
	/// </summary>
	public class SwitchControl : ToolbarIcons.PortControlBase
	{
		public SwitchControl(float x, float y) : base(x, y, 114u)
		{
		}

		public override uint SpriteId
		{
			get
			{
				return 1u;
			}
		}

		public override float OuterSize
		{
			get
			{
				return FixedValues.Setting17;
			}
		}

		public override uint? OverlayId
		{
			get
			{
				return 0u;
			}
		}

		public override float InnerSize
		{
			get
			{
				return FixedValues.Setting18;
			}
		}

		public override Rgb Tint
		{
			get
			{
				return new Rgb((byte)255, (byte)255, (byte)255);
			}
		}

		/// <summary>
		/// Stores the host, the converted drag area and a fresh GUID key in a PendingPlacement,
		/// then gives the host its Place and Remove methods as callbacks. Both callbacks use the
		/// same key, so Remove targets the wire that Place registered.
		/// </summary>
		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.SwitchControl.PendingPlacement placement = new ToolbarIcons.SwitchControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		/// <summary>
		/// Holds the state the two callbacks use, so they work whenever the host calls them after
		/// CreateAction has returned.
		/// </summary>
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			/// <summary>
			/// GUID string created in CreateAction; it is the only link between the added wire and
			/// its removal.
			/// </summary>
			public string key;

			public PendingPlacement()
			{
			}

			/// <summary>
			/// Clears the selection first and marks the new segment selected, so it is selected on
			/// its own after placement; it is then registered as a wire under the key.
			/// </summary>
			internal void Place()
			{
				host.ClearSelection();
				// End and start points are used in that order, matching the preview drawn in
				// DrawWithAction.
				Segment entity = new Segment((Level)host, area.EndX, area.EndY, area.StartX, area.StartY);
				entity.Selected = true;
				host.AddWire(key, entity);
			}

			/// <summary>
			/// Removes by the same key that Place used with AddWire.
			/// </summary>
			internal void Remove()
			{
				host.RemoveWire(key);
			}
		}
	}
	/// <summary>
	/// Red-tinted port tool whose commit adds a Switch between the drag's end and start points,
	/// created in the On state and registered as a wire.
	/// </summary>
	public class TimerControl : ToolbarIcons.PortControlBase
	{
		public TimerControl(float x, float y) : base(x, y, 116u)
		{
		}

		public override uint SpriteId
		{
			get
			{
				return 3u;
			}
		}

		public override float OuterSize
		{
			get
			{
				return FixedValues.Setting07;
			}
		}

		public override uint? OverlayId
		{
			get
			{
				return 2u;
			}
		}

		public override float InnerSize
		{
			get
			{
				return FixedValues.Setting11;
			}
		}

		public override Rgb Tint
		{
			get
			{
				return new Rgb((byte)255, (byte)64, (byte)64);
			}
		}

		/// <summary>
		/// Same flow as the other tools: store host, converted area and a fresh key, then hand
		/// Place and Remove to Execute.
		/// </summary>
		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.TimerControl.PendingPlacement placement = new ToolbarIcons.TimerControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Created with the end point first and the start point second, like the preview,
				// in the On state.
				Switch entity = new Switch((Level)host, area.EndX, area.EndY, area.StartX, area.StartY, GameEntity.SwitchStates.On);
				entity.Selected = true;
				host.AddWire(key, entity);
			}

			internal void Remove()
			{
				host.RemoveWire(key);
			}
		}
	}
	/// <summary>
	/// White port tool whose commit adds a VelocityLossSwitch between the drag's end and start
	/// points, registered as a wire.
	/// </summary>
	public class CounterControl : ToolbarIcons.PortControlBase
	{
		public CounterControl(float x, float y) : base(x, y, 115u)
		{
		}

		public override uint SpriteId
		{
			get
			{
				return 5u;
			}
		}

		public override float OuterSize
		{
			get
			{
				return FixedValues.Setting12;
			}
		}

		public override uint? OverlayId
		{
			get
			{
				return 4u;
			}
		}

		public override float InnerSize
		{
			get
			{
				return FixedValues.Setting16;
			}
		}

		public override Rgb Tint
		{
			get
			{
				return new Rgb((byte)255, (byte)255, (byte)255);
			}
		}

		/// <summary>
		/// Same flow as the other tools: store host, converted area and a fresh key, then hand
		/// Place and Remove to Execute.
		/// </summary>
		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.CounterControl.PendingPlacement placement = new ToolbarIcons.CounterControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Arguments after the two points are passed as given: 0, then the On state, then
				// the Off state.
				VelocityLossSwitch entity = new VelocityLossSwitch((Level)host, area.EndX, area.EndY, area.StartX, area.StartY, 0f, GameEntity.SwitchStates.On, GameEntity.SwitchStates.Off);
				entity.Selected = true;
				host.AddWire(key, entity);
			}

			internal void Remove()
			{
				host.RemoveWire(key);
			}
		}
	}
	/// <summary>
	/// Cyan port tool with no overlay sprite, so it has no pointer label; its commit adds a cyan
	/// ColorZone through AddLine rather than AddWire.
	/// </summary>
	public class LightControl : ToolbarIcons.PortControlBase
	{
		public LightControl(float x, float y) : base(x, y, 117u)
		{
		}

		public override uint SpriteId
		{
			get
			{
				return 7u;
			}
		}

		public override float OuterSize
		{
			get
			{
				return FixedValues.Setting17;
			}
		}

		public override uint? OverlayId
		{
			get
			{
				return default(uint?);
			}
		}

		public override float InnerSize
		{
			get
			{
				return 0f;
			}
		}

		public override Rgb Tint
		{
			get
			{
				return new Rgb((byte)0, (byte)255, (byte)255);
			}
		}

		/// <summary>
		/// Same flow as the other tools: store host, converted area and a fresh key, then hand
		/// Place and Remove to Execute.
		/// </summary>
		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.LightControl.PendingPlacement placement = new ToolbarIcons.LightControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// The zone runs from the drag's end point to its start point, in cyan with 30 as
				// its last argument.
				ColorZone entity = new ColorZone((Level)host, area.EndX, area.EndY, area.StartX, area.StartY, SimpleEngineDotNet.Colors.Cyan, 30f);
				entity.Selected = true;
				host.AddLine(key, entity);
			}

			/// <summary>
			/// Paired with AddLine in Place under the same key, so the two calls work on the same
			/// collection.
			/// </summary>
			internal void Remove()
			{
				host.RemoveLine(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a LevelNode for the level id given at construction, over the box the drag
	/// covers.
	/// </summary>
	public class ZigzagControl : ToolbarIcons.ScoreControlBase
	{
		/// <summary>
		/// Level id copied into every node this tool places; PendingPlacement reads it through its
		/// owner field.
		/// </summary>
		private Level.LevelId levelId;

		public ZigzagControl(float x, float y, Level.LevelId level) : base(x, y, 118u)
		{
			levelId = level;
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		/// <summary>
		/// Three nested frames at 20%, 30% and 38% inset, fading from full brightness to 35% and
		/// then 15%.
		/// </summary>
		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			DrawNestedFrame(sprites, x, y, width, height, 0.2f, brightness);
			DrawNestedFrame(sprites, x, y, width, height, 0.3f, brightness * 0.35f);
			DrawNestedFrame(sprites, x, y, width, height, 0.38f, brightness * 0.15f);
		}
		/// <summary>
		/// Draws a frame inset by the given fraction on each side, with four edges from sprite 11
		/// and corner dots from sprite 10. On a 24-wide control an inset of 0.38 runs from 9.12 to
		/// 14.88.
		/// </summary>
		private void DrawNestedFrame(ISpriteBatch sprites, float x, float y, float width, float height, float inset, float brightness)
		{
			float left = x + width * inset;
			float top = y + height * inset;
			float right = x + width * (1f - inset);
			float bottom = y + height * (1f - inset);
			sprites.DrawAligned(6u, 11u, left, top, right, top, 10f, Alignment.Center, new Rgba(brightness));
			sprites.DrawAligned(6u, 11u, left, bottom, right, bottom, 10f, Alignment.Center, new Rgba(brightness));
			sprites.DrawAligned(6u, 11u, left, top, left, bottom, 10f, Alignment.Center, new Rgba(brightness));
			sprites.DrawAligned(6u, 11u, right, top, right, bottom, 10f, Alignment.Center, new Rgba(brightness));
			sprites.DrawSprite(6u, 10u, left, top, 12.5f, Alignment.Center, new Rgba(brightness));
			sprites.DrawSprite(6u, 10u, right, top, 12.5f, Alignment.Center, new Rgba(brightness));
			sprites.DrawSprite(6u, 10u, left, bottom, 12.5f, Alignment.Center, new Rgba(brightness));
			sprites.DrawSprite(6u, 10u, right, bottom, 12.5f, Alignment.Center, new Rgba(brightness));
		}

		/// <summary>
		/// The preview draws a rectangle from the converted end point to the start point into the
		/// shared batch, flushes it, then adds the size readout.
		/// </summary>
		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			context.DrawRect(ToolbarIcons.sharedBatch, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, 0f, 1f);
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		/// <summary>
		/// Also stores this control as the owner, so Place can read its levelId when the host calls
		/// it.
		/// </summary>
		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.ZigzagControl.PendingPlacement placement = new ToolbarIcons.ZigzagControl.PendingPlacement();
			placement.owner = this;
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;
			public ToolbarIcons.ZigzagControl owner;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// The node is built from the area's minimum corner, width and height, so dragging
				// in any direction gives the same box; the three strings are passed empty.
				LevelNode entity = new LevelNode((Level)host, area.MinX, area.MinY, area.Width, area.Height, owner.levelId, "", "", "");
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				// Removes by the key Place used with AddEntity.
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a MedalMapLabel for the level id given at construction, shown on the button
	/// and in the preview as a silver medal.
	/// </summary>
	public class MedalControl : ToolbarIcons.ScoreControlBase
	{
		private Level.LevelId levelId;

		public MedalControl(float x, float y, Level.LevelId level) : base(x, y, 119u)
		{
			levelId = level;
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		/// <summary>
		/// Draws the medal in the middle 60% of the control through the shared batch at the
		/// highlight brightness, then flushes it into sprites.
		/// </summary>
		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			renderer.DrawMedal(ToolbarIcons.sharedBatch, x + width * 0.2f, y + height * 0.2f, width * 0.6f, height * 0.6f, 0f, 0f, brightness, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver, false);
			ToolbarIcons.sharedBatch.End(sprites);
		}

		/// <summary>
		/// The preview draws the medal over the converted box at 0.5 into the shared batch, flushes
		/// it, then adds a half-alpha cyan outline and the size readout.
		/// </summary>
		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			context.DrawMedal(ToolbarIcons.sharedBatch, screenArea.MinX, screenArea.MinY, screenArea.Width, screenArea.Height, 0f, 0f, 0.5f, RetroRatRace.GameWorld.Entities.ResultsIntermission.Medal.Silver, true);
			ToolbarIcons.sharedBatch.End(sprites);
			context.DrawBoxOutline(sprites, screenArea.MinX, screenArea.MinY, screenArea.Width, screenArea.Height, true, 0.2f, new Rgba((byte)0, (byte)255, (byte)255, (byte)128));
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.MedalControl.PendingPlacement placement = new ToolbarIcons.MedalControl.PendingPlacement();
			placement.owner = this;
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;
			public ToolbarIcons.MedalControl owner;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Built from the minimum corner, width and height of the drag with this control's
				// level id and an empty string.
				MedalMapLabel entity = new MedalMapLabel((Level)host, area.MinX, area.MinY, area.Width, area.Height, owner.levelId, "");
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a cyan TextLabel over the dragged box; the button and the preview show a
	/// default text from the string table.
	/// </summary>
	public class TextLabelControl : ToolbarIcons.ScoreControlBase
	{
		/// <summary>
		/// Text from the string table, copied once in the constructor and drawn by both the overlay
		/// and the preview.
		/// </summary>
		private System.Text.StringBuilder labelText;

		public TextLabelControl(float x, float y) : base(x, y, 120u)
		{
			labelText = new System.Text.StringBuilder(StringTable.Get(3205));
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			// Text height is 80% of the control height, centred in the control, with the highlight
			// brightness as alpha.
			sprites.DrawWrappedText(3u, height * 0.8f, x, y, width, height, labelText, SpriteFlags.MiddleCenter, Alignment.Center, new Rgba(0f, 255f, 255f, brightness), false, default(float?));
		}

		/// <summary>
		/// The preview draws the text at 80% of the dragged height inside the converted box, then
		/// an outline of the same box, both in half-alpha cyan, then the readout.
		/// </summary>
		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			float left = screenArea.MinX;
			float top = screenArea.MinY;
			float width = screenArea.Width;
			float height = screenArea.Height;
			sprites.DrawWrappedText(3u, height * 0.8f, left, top, width, height, labelText, SpriteFlags.MiddleCenter, Alignment.Center, new Rgba((byte)0, (byte)255, (byte)255, (byte)128), false, default(float?));
			context.DrawBoxOutline(sprites, left, top, width, height, true, 0.2f, new Rgba((byte)0, (byte)255, (byte)255, (byte)128));
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.TextLabelControl.PendingPlacement placement = new ToolbarIcons.TextLabelControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// The placed label starts with empty text, cyan colour and 50 as its last
				// argument, built from the drag's minimum corner and size.
				TextLabel entity = new TextLabel((Level)host, area.MinX, area.MinY, area.Width, area.Height, "", SimpleEngineDotNet.Colors.Cyan, 50f);
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a cyan ColorBand over the dragged box, shown on the button as two nested
	/// frames.
	/// </summary>
	public class PulseControl : ToolbarIcons.ScoreControlBase
	{
		public PulseControl(float x, float y) : base(x, y, 121u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			_ = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			// Two nested cyan frames at 20% and 30% inset, the inner one at 35% brightness.
			DrawNestedFrame(sprites, x, y, width, height, 0.2f, brightness);
			DrawNestedFrame(sprites, x, y, width, height, 0.3f, brightness * 0.35f);
		}
		/// <summary>
		/// Draws only the four edges, with sprite 7 and no corner dots, for a frame inset by the
		/// given fraction on each side.
		/// </summary>
		private void DrawNestedFrame(ISpriteBatch sprites, float x, float y, float width, float height, float inset, float brightness)
		{
			float left = x + width * inset;
			float top = y + height * inset;
			float right = x + width * (1f - inset);
			float bottom = y + height * (1f - inset);
			sprites.DrawAligned(6u, 7u, left, top, right, top, 10f, Alignment.Center, new Rgba(SimpleEngineDotNet.Colors.Cyan, brightness));
			sprites.DrawAligned(6u, 7u, left, bottom, right, bottom, 10f, Alignment.Center, new Rgba(SimpleEngineDotNet.Colors.Cyan, brightness));
			sprites.DrawAligned(6u, 7u, left, top, left, bottom, 10f, Alignment.Center, new Rgba(SimpleEngineDotNet.Colors.Cyan, brightness));
			sprites.DrawAligned(6u, 7u, right, top, right, bottom, 10f, Alignment.Center, new Rgba(SimpleEngineDotNet.Colors.Cyan, brightness));
		}

		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// The preview fills the converted box using its minimum corner and size in half-alpha
			// cyan.
			context.DrawSpriteAlpha(ToolbarIcons.sharedBatch, 7u, screenArea.MinX, screenArea.MinY, screenArea.Width, screenArea.Height, FixedValues.Setting17, new Rgba(SimpleEngineDotNet.Colors.Cyan, 0.5f));
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.PulseControl.PendingPlacement placement = new ToolbarIcons.PulseControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Arguments after the box are passed as given: 0, 10, cyan, 15 and 30.
				ColorBand entity = new ColorBand((Level)host, area.MinX, area.MinY, area.Width, area.Height, 0f, 10f, SimpleEngineDotNet.Colors.Cyan, 15f, 30f);
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Port tool tinted with SwitchablePart.PrimaryTint and no overlay sprite; its commit adds a
	/// Lamp between the drag's end and start points through AddLine.
	/// </summary>
	public class AmplifierControl : ToolbarIcons.PortControlBase
	{
		public AmplifierControl(float x, float y) : base(x, y, 122u)
		{
		}

		public override uint SpriteId
		{
			get
			{
				return 9u;
			}
		}

		public override float OuterSize
		{
			get
			{
				return FixedValues.Setting23;
			}
		}

		public override uint? OverlayId
		{
			get
			{
				return default(uint?);
			}
		}

		public override float InnerSize
		{
			get
			{
				return 0f;
			}
		}

		public override Rgb Tint
		{
			get
			{
				return SwitchablePart.PrimaryTint;
			}
		}

		/// <summary>
		/// Same flow as the other tools: store host, converted area and a fresh key, then hand
		/// Place and Remove to Execute.
		/// </summary>
		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.AmplifierControl.PendingPlacement placement = new ToolbarIcons.AmplifierControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// The end point comes first, like the preview; RemoveLine in Remove pairs with
				// AddLine here.
				Lamp entity = new Lamp((Level)host, area.EndX, area.EndY, area.StartX, area.StartY);
				entity.Selected = true;
				host.AddLine(key, entity);
			}

			internal void Remove()
			{
				host.RemoveLine(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a RepeatingSwitch over the dragged box; the button and the preview show an
	/// outer box in the primary tint and an inner one in the secondary tint.
	/// </summary>
	public class ConverterControl : ToolbarIcons.ScoreControlBase
	{
		public ConverterControl(float x, float y) : base(x, y, 123u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			DrawActorFrame(sprites, x, y, width, height, 0.2f, brightness, SwitchablePart.PrimaryTint);
			// The inner frame at 29% inset sits inside the outer one at 20%, both at the same
			// brightness.
			DrawActorFrame(sprites, x, y, width, height, 0.29000002f, brightness, SwitchablePart.SecondaryTint);
		}
		/// <summary>
		/// Draws one box inset by the given fraction on each side in the given tint. Each call does
		/// its own Begin and End on the shared batch, so the two frames are flushed separately and
		/// in order.
		/// </summary>
		private void DrawActorFrame(ISpriteBatch sprites, float x, float y, float width, float height, float inset, float brightness, Rgb tint)
		{
			float left = x + width * inset;
			float top = y + height * inset;
			float right = x + width * (1f - inset);
			float bottom = y + height * (1f - inset);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			GameSession.Instance.Renderer.DrawCornerBox(ToolbarIcons.sharedBatch, left, top, right, bottom, FixedValues.Setting27, FixedValues.Setting28, brightness, tint, false);
			ToolbarIcons.sharedBatch.End(sprites);
		}

		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// The outer preview box runs from the converted end point to the start point at 0.5 in
			// the primary tint.
			context.DrawCornerBox(ToolbarIcons.sharedBatch, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, FixedValues.Setting27, FixedValues.Setting28, 0.5f, SwitchablePart.PrimaryTint, true);
			float insetX;
			float insetY;
			// ComputeInsetSize gives the offsets for the inner box: end coordinates gain them and
			// start coordinates lose them. With end (10, 10), start (50, 40) and offsets (4, 3),
			// the inner box runs from (14, 13) to (46, 37).
			RepeatingSwitch.ComputeInsetSize(screenArea.Width, screenArea.Height, out insetX, out insetY);
			float innerEndX = screenArea.EndX + insetX;
			float innerEndY = screenArea.EndY + insetY;
			float innerStartX = screenArea.StartX - insetX;
			float innerStartY = screenArea.StartY - insetY;
			context.DrawCornerBox(ToolbarIcons.sharedBatch, innerEndX, innerEndY, innerStartX, innerStartY, FixedValues.Setting27, FixedValues.Setting28, 0.5f, SwitchablePart.SecondaryTint, true);
			// Both boxes are flushed together here, before the size readout is drawn into sprites.
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.ConverterControl.PendingPlacement placement = new ToolbarIcons.ConverterControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Created from the drag's minimum corner and size, in the Off state, with
				// YesNo.Yes and 0.5 as given.
				RepeatingSwitch entity = new RepeatingSwitch((Level)host, area.MinX, area.MinY, area.Width, area.Height, GameEntity.SwitchStates.Off, GameEntity.YesNo.Yes, 0.5f);
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a SignalConverter of type NoChange over the dragged box.
	/// </summary>
	public class SignalConverterControl : ToolbarIcons.ScoreControlBase
	{
		public SignalConverterControl(float x, float y) : base(x, y, 124u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			// The icon fills the middle 60% of the control, from 20% to 80% on each axis.
			float left = x + 0.2f * width;
			float top = y + 0.2f * height;
			float right = x + 0.8f * width;
			float bottom = y + 0.8f * height;
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			renderer.DrawActorFlipped(ToolbarIcons.sharedBatch, left, top, right, bottom, FixedValues.Setting27, FixedValues.Setting28, brightness, SwitchablePart.PrimaryTint, false, false);
			ToolbarIcons.sharedBatch.End(sprites);
		}

		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// The preview is drawn from the converted end point to the start point at 0.5; the
			// last flag differs from the button overlay's call.
			context.DrawActorFlipped(ToolbarIcons.sharedBatch, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, FixedValues.Setting27, FixedValues.Setting28, 0.5f, SwitchablePart.PrimaryTint, false, true);
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.SignalConverterControl.PendingPlacement placement = new ToolbarIcons.SignalConverterControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Built from the drag's minimum corner and size with the NoChange type.
				SignalConverter entity = new SignalConverter((Level)host, area.MinX, area.MinY, area.Width, area.Height, SignalConverter.SignalConverterType.NoChange);
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a DelayedSignalSwitch over the dragged box; button and preview draw a pair
	/// in the primary and secondary tints.
	/// </summary>
	public class SwitchOutputControl : ToolbarIcons.ScoreControlBase
	{
		public SwitchOutputControl(float x, float y) : base(x, y, 125u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			float left = x + 0.2f * width;
			float top = y + 0.2f * height;
			float right = x + 0.8f * width;
			float bottom = y + 0.8f * height;
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// Drawn in the middle 60% of the control into the shared batch, then flushed.
			renderer.DrawActorPair(ToolbarIcons.sharedBatch, left, top, right, bottom, FixedValues.Setting17, FixedValues.Setting18, brightness, SwitchablePart.PrimaryTint, SwitchablePart.SecondaryTint, 0f, false);
			ToolbarIcons.sharedBatch.End(sprites);
		}

		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// The preview uses the converted end and start points at 0.5 with the same tints as
			// the button.
			context.DrawActorPair(ToolbarIcons.sharedBatch, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, FixedValues.Setting17, FixedValues.Setting18, 0.5f, SwitchablePart.PrimaryTint, SwitchablePart.SecondaryTint, 0f, true);
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.SwitchOutputControl.PendingPlacement placement = new ToolbarIcons.SwitchOutputControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Arguments after the box are passed as given: YesNo.No, 1, 0 and the Off state.
				DelayedSignalSwitch entity = new DelayedSignalSwitch((Level)host, area.MinX, area.MinY, area.Width, area.Height, GameEntity.YesNo.No, 1f, 0f, GameEntity.SwitchStates.Off);
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// Tool that places a SignalCounter over the dragged box; button and preview draw a grid in the
	/// primary and secondary tints.
	/// </summary>
	public class DelayControl : ToolbarIcons.ScoreControlBase
	{
		public DelayControl(float x, float y) : base(x, y, 126u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected)
		{
			float brightness = ToolbarIcons.GetBrightness(parentPanelForm, pointerOverHighlightPercentage, 0.7f, 0.3f);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, controlWidth, controlHeight, brightness, pointerOverHighlightPercentage, controlIsSelected);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool enabled, bool selected)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetBrightness(screen, highlight, 0.7f, 0.3f);
			float left = x + 0.2f * width;
			float top = y + 0.2f * height;
			float right = x + 0.8f * width;
			float bottom = y + 0.8f * height;
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// The button passes 5 and 2 to DrawActorGrid, while the preview below passes 3 and 0,
			// so the two pictures can differ.
			renderer.DrawActorGrid(ToolbarIcons.sharedBatch, left, top, right, bottom, FixedValues.Setting17, FixedValues.Setting18, brightness, SwitchablePart.PrimaryTint, SwitchablePart.SecondaryTint, 5, 2, true, false);
			ToolbarIcons.sharedBatch.End(sprites);
		}

		public override void DrawWithAction(IRenderContext context, ISpriteBatch sprites, DocumentHost host, TouchState touch)
		{
			TouchState screenArea = context.ToScreen(touch, true);
			ToolbarIcons.sharedBatch.Begin(6u, Alignment.Center);
			// The preview uses the converted end and start points at 0.5.
			context.DrawActorGrid(ToolbarIcons.sharedBatch, screenArea.EndX, screenArea.EndY, screenArea.StartX, screenArea.StartY, FixedValues.Setting17, FixedValues.Setting18, 0.5f, SwitchablePart.PrimaryTint, SwitchablePart.SecondaryTint, 3, 0, true, true);
			ToolbarIcons.sharedBatch.End(sprites);
			DrawValueText(sprites, touch.StartX, touch.StartY, screenArea.Width, screenArea.Height);
		}

		public override void CreateAction(IRenderContext context, DocumentHost host, TouchState touch)
		{
			ToolbarIcons.DelayControl.PendingPlacement placement = new ToolbarIcons.DelayControl.PendingPlacement();
			placement.host = host;
			placement.area = context.ToScreen(touch, true);
			placement.key = System.Guid.NewGuid().ToString();
			placement.host.Execute(new Level.Callback(placement.Place), new Level.Callback(placement.Remove));
		}
		internal sealed class PendingPlacement
		{
			public DocumentHost host;
			public TouchState area;
			public string key;

			public PendingPlacement()
			{
			}

			internal void Place()
			{
				host.ClearSelection();
				// Created from the drag's minimum corner and size with 3 and the Off state.
				SignalCounter entity = new SignalCounter((Level)host, area.MinX, area.MinY, area.Width, area.Height, 3, GameEntity.SwitchStates.Off);
				entity.Selected = true;
				host.AddEntity(key, entity);
			}

			internal void Remove()
			{
				host.RemoveEntity(key);
			}
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 that draws line art inside the shared frame and shows a number from a
	/// delegate given at construction.
	/// </summary>
	public class ReadoutIcon : ControlBase
	{
		/// <summary>
		/// Supplies the number shown; it is invoked once on each overlay draw.
		/// </summary>
		public delegate uint CountProvider();

		private ToolbarIcons.ReadoutIcon.CountProvider countProvider;
		/// <summary>
		/// Reused builder for the number, refilled on each overlay draw.
		/// </summary>
		private System.Text.StringBuilder countText = new System.Text.StringBuilder(3);
		public ReadoutIcon(float y, ToolbarIcons.ReadoutIcon.CountProvider provider) : base(0f, y, 24f, 24f, 127u)
		{
			countProvider = provider;
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			// The glyph is laid out on 60% of the width around the control centre; with width 24
			// the size is 14.4.
			float size = 0.6f * Width;
			// Sixteen points: 0 to 3 the outer box, 4 and 5 a line across near its top, 6 to 9 a
			// small tab above it, and 10 to 15 three vertical strokes inside.
			float[] xs = new float[16];
			float[] ys = new float[16];
			xs[0] = centerX - 0.3f * size;
			ys[0] = centerY - 0.4f * size;
			xs[1] = centerX - 0.3f * size;
			ys[1] = centerY + 0.5f * size;
			xs[2] = centerX + 0.3f * size;
			ys[2] = centerY + 0.5f * size;
			xs[3] = centerX + 0.3f * size;
			ys[3] = centerY - 0.4f * size;
			xs[4] = centerX - 0.3f * size;
			ys[4] = centerY - 0.3f * size;
			xs[5] = centerX + 0.3f * size;
			ys[5] = centerY - 0.3f * size;
			xs[6] = centerX - 0.1f * size;
			ys[6] = centerY - 0.4f * size;
			xs[7] = centerX - 0.1f * size;
			ys[7] = centerY - 0.5f * size;
			xs[8] = centerX + 0.1f * size;
			ys[8] = centerY - 0.5f * size;
			xs[9] = centerX + 0.1f * size;
			ys[9] = centerY - 0.4f * size;
			xs[10] = centerX - 0.15f * size;
			ys[10] = centerY - 0.2f * size;
			xs[11] = centerX - 0.15f * size;
			ys[11] = centerY + 0.4f * size;
			xs[12] = centerX + 0f * size;
			ys[12] = centerY - 0.2f * size;
			xs[13] = centerX + 0f * size;
			ys[13] = centerY + 0.4f * size;
			xs[14] = centerX + 0.15f * size;
			ys[14] = centerY - 0.2f * size;
			xs[15] = centerX + 0.15f * size;
			ys[15] = centerY + 0.4f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			renderer.DrawSegment(batcher, xs[2], ys[2], xs[3], ys[3], brightness);
			renderer.DrawSegment(batcher, xs[3], ys[3], xs[0], ys[0], brightness);
			renderer.DrawSegment(batcher, xs[4], ys[4], xs[5], ys[5], brightness);
			renderer.DrawSegment(batcher, xs[6], ys[6], xs[7], ys[7], brightness);
			renderer.DrawSegment(batcher, xs[7], ys[7], xs[8], ys[8], brightness);
			renderer.DrawSegment(batcher, xs[8], ys[8], xs[9], ys[9], brightness);
			renderer.DrawSegment(batcher, xs[10], ys[10], xs[11], ys[11], brightness);
			renderer.DrawSegment(batcher, xs[12], ys[12], xs[13], ys[13], brightness);
			renderer.DrawSegment(batcher, xs[14], ys[14], xs[15], ys[15], brightness);
			// Dots go only on points 0 to 5, the box corners and the ends of the cross line.
			for (int index = 0; index <= 5; index++)
			{
				renderer.DrawDot(batcher, xs[index], ys[index], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}

		public override void DrawOverlay(UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight)
		{
			// The number is always written into the builder, but nothing is drawn when it is zero.
			uint count = countProvider();
			countText.Length = 0;
			// StringBuilder.Append(uint) writes the decimal digits directly.
			countText.Append(count);
			if (count > 0u)
			{
				// Right-aligned at the bottom of a box covering the middle 70% of the width, with
				// alpha from 70% at rest to 100% at full highlight.
				sprites.DrawWrappedText(2u, Height * 0.2f, x + Width * 0.15f, y + Height * 0.1f, Width * 0.7f, Height * 0.8f, countText, SpriteFlags.BottomRight, Alignment.TopLeft, new Rgba((byte)192, (byte)255, (byte)255, (byte)255).ScaleAlphaPercent(70f + 0.3f * highlight), false, default(float?));
			}
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing an octagon with a short rectangle above a taller one inside
	/// it, all inside the shared frame.
	/// </summary>
	public class CrossIcon : ControlBase
	{
		public CrossIcon(float y) : base(0f, y, 24f, 24f, 128u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			// The glyph is laid out on half the width; points 0 to 7 are the octagon corners, 8 to
			// 11 the upper rectangle and 12 to 15 the lower one.
			float size = 0.5f * Width;
			float[] xs = new float[16];
			float[] ys = new float[16];
			xs[0] = centerX - 0.5f * size;
			ys[0] = centerY - 0.2f * size;
			xs[1] = centerX - 0.2f * size;
			ys[1] = centerY - 0.5f * size;
			xs[2] = centerX + 0.2f * size;
			ys[2] = centerY - 0.5f * size;
			xs[3] = centerX + 0.5f * size;
			ys[3] = centerY - 0.2f * size;
			xs[4] = centerX + 0.5f * size;
			ys[4] = centerY + 0.2f * size;
			xs[5] = centerX + 0.2f * size;
			ys[5] = centerY + 0.5f * size;
			xs[6] = centerX - 0.2f * size;
			ys[6] = centerY + 0.5f * size;
			xs[7] = centerX - 0.5f * size;
			ys[7] = centerY + 0.2f * size;
			xs[8] = centerX - 0.075f * size;
			ys[8] = centerY - 0.35f * size;
			xs[9] = centerX + 0.075f * size;
			ys[9] = centerY - 0.35f * size;
			xs[10] = centerX + 0.075f * size;
			ys[10] = centerY - 0.2f * size;
			xs[11] = centerX - 0.075f * size;
			ys[11] = centerY - 0.2f * size;
			xs[12] = centerX - 0.075f * size;
			ys[12] = centerY - 0.1f * size;
			xs[13] = centerX + 0.075f * size;
			ys[13] = centerY - 0.1f * size;
			xs[14] = centerX + 0.075f * size;
			ys[14] = centerY + 0.35f * size;
			xs[15] = centerX - 0.075f * size;
			ys[15] = centerY + 0.35f * size;
			// The loop joins each octagon corner to the next, from 0 to 7, and the following call
			// closes the outline back to point 0.
			for (int index = 0; index <= 6; index++)
			{
				renderer.DrawSegment(batcher, xs[index], ys[index], xs[index + 1], ys[index + 1], brightness);
			}
			renderer.DrawSegment(batcher, xs[7], ys[7], xs[0], ys[0], brightness);
			// Upper rectangle spans −0.35 to −0.2 of the size vertically, the lower one −0.1 to
			// +0.35, both 0.15 wide.
			renderer.DrawSegment(batcher, xs[8], ys[8], xs[9], ys[9], brightness);
			renderer.DrawSegment(batcher, xs[9], ys[9], xs[10], ys[10], brightness);
			renderer.DrawSegment(batcher, xs[10], ys[10], xs[11], ys[11], brightness);
			renderer.DrawSegment(batcher, xs[11], ys[11], xs[8], ys[8], brightness);
			renderer.DrawSegment(batcher, xs[12], ys[12], xs[13], ys[13], brightness);
			renderer.DrawSegment(batcher, xs[13], ys[13], xs[14], ys[14], brightness);
			renderer.DrawSegment(batcher, xs[14], ys[14], xs[15], ys[15], brightness);
			renderer.DrawSegment(batcher, xs[15], ys[15], xs[12], ys[12], brightness);
			// Dots only on the eight octagon corners, not on the inner rectangles.
			for (int dotIndex = 0; dotIndex <= 7; dotIndex++)
			{
				renderer.DrawDot(batcher, xs[dotIndex], ys[dotIndex], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing two diagonals across the middle third of the control, with
	/// dots on their four ends, inside the shared frame.
	/// </summary>
	public class XIcon : ControlBase
	{
		public XIcon(float y) : base(0f, y, 24f, 24f, 129u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float left = controlAbsoluteX + Width * 0.33f;
			float right = controlAbsoluteX + Width * 0.66f;
			float top = controlAbsoluteY + Height * 0.33f;
			float bottom = controlAbsoluteY + Height * 0.66f;
			renderer.DrawSegment(batcher, left, top, right, bottom, brightness);
			renderer.DrawSegment(batcher, left, bottom, right, top, brightness);
			renderer.DrawDot(batcher, left, top, brightness);
			renderer.DrawDot(batcher, right, top, brightness);
			renderer.DrawDot(batcher, left, bottom, brightness);
			renderer.DrawDot(batcher, right, bottom, brightness);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing an outline whose top-right corner is cut by a diagonal, with a
	/// small fold drawn under the cut, inside the shared frame.
	/// </summary>
	public class CheckIcon : ControlBase
	{
		public CheckIcon(float y) : base(0f, y, 24f, 24f, 130u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float left = controlAbsoluteX + Width * 0.3f;
			// The fold starts 55% across the top and the cut ends 40% down on the right edge.
			float foldX = controlAbsoluteX + Width * 0.54999995f;
			float right = controlAbsoluteX + Width * 0.7f;
			float top = controlAbsoluteY + Height * 0.25f;
			float foldY = controlAbsoluteY + Height * 0.4f;
			float bottom = controlAbsoluteY + Height * 0.75f;
			// The diagonal from the fold point to the right edge forms the cut corner, and the
			// vertical and horizontal strokes below it form the fold.
			renderer.DrawSegment(batcher, left, top, foldX, top, brightness);
			renderer.DrawSegment(batcher, foldX, top, right, foldY, brightness);
			renderer.DrawSegment(batcher, foldX, top, foldX, foldY, brightness);
			renderer.DrawSegment(batcher, foldX, foldY, right, foldY, brightness);
			renderer.DrawSegment(batcher, left, top, left, bottom, brightness);
			renderer.DrawSegment(batcher, right, foldY, right, bottom, brightness);
			renderer.DrawSegment(batcher, left, bottom, right, bottom, brightness);
			renderer.DrawDot(batcher, left, top, brightness);
			renderer.DrawDot(batcher, foldX, top, brightness);
			renderer.DrawDot(batcher, foldX, foldY, brightness);
			renderer.DrawDot(batcher, right, foldY, brightness);
			renderer.DrawDot(batcher, left, bottom, brightness);
			renderer.DrawDot(batcher, right, bottom, brightness);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteX, controlAbsoluteY, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing two joined outlines inside the shared frame, laid out on 60%
	/// of the width.
	/// </summary>
	public class BoltIcon : ControlBase
	{
		public BoltIcon(float y) : base(0f, y, 24f, 24f, 131u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			float size = 0.6f * Width;
			float[] xs = new float[9];
			float[] ys = new float[9];
			// Points 0 to 5 trace an open path up the left side and across the top; points 0, 6, 7
			// and 8 form a closed four-sided shape below it.
			xs[0] = centerX - 0.5f * size;
			ys[0] = centerY + 0.4f * size;
			xs[1] = centerX - 0.5f * size;
			ys[1] = centerY - 0.4f * size;
			xs[2] = centerX - 0.25f * size;
			ys[2] = centerY - 0.4f * size;
			xs[3] = centerX - 0.15f * size;
			ys[3] = centerY - 0.25f * size;
			xs[4] = centerX + 0.3f * size;
			ys[4] = centerY - 0.25f * size;
			xs[5] = centerX + 0.3f * size;
			ys[5] = centerY - 0.1f * size;
			xs[6] = centerX - 0.3f * size;
			ys[6] = centerY - 0.1f * size;
			xs[7] = centerX + 0.5f * size;
			ys[7] = centerY - 0.1f * size;
			xs[8] = centerX + 0.3f * size;
			ys[8] = centerY + 0.4f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			renderer.DrawSegment(batcher, xs[2], ys[2], xs[3], ys[3], brightness);
			renderer.DrawSegment(batcher, xs[3], ys[3], xs[4], ys[4], brightness);
			renderer.DrawSegment(batcher, xs[4], ys[4], xs[5], ys[5], brightness);
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[6], ys[6], brightness);
			renderer.DrawSegment(batcher, xs[6], ys[6], xs[7], ys[7], brightness);
			renderer.DrawSegment(batcher, xs[7], ys[7], xs[8], ys[8], brightness);
			renderer.DrawSegment(batcher, xs[8], ys[8], xs[0], ys[0], brightness);
			// Dots on all nine points.
			for (int index = 0; index <= 8; index++)
			{
				renderer.DrawDot(batcher, xs[index], ys[index], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing an outline with a cut lower-left corner and two inner shapes,
	/// inside the shared frame.
	/// </summary>
	public class FileIcon : ControlBase
	{
		public FileIcon(float y) : base(0f, y, 24f, 24f, 132u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			float size = 0.5f * Width;
			float[] xs = new float[13];
			float[] ys = new float[13];
			// Points 0 to 4 form the outer outline, 5 to 8 an open shape hanging from the top
			// edge, and 9 to 12 an open shape standing on the bottom edge.
			xs[0] = centerX - 0.5f * size;
			ys[0] = centerY - 0.5f * size;
			xs[1] = centerX + 0.5f * size;
			ys[1] = centerY - 0.5f * size;
			xs[2] = centerX + 0.5f * size;
			ys[2] = centerY + 0.5f * size;
			xs[3] = centerX - 0.334f * size;
			ys[3] = centerY + 0.5f * size;
			xs[4] = centerX - 0.5f * size;
			ys[4] = centerY + 0.334f * size;
			xs[5] = centerX - 0.33f * size;
			ys[5] = centerY - 0.5f * size;
			xs[6] = centerX - 0.33f * size;
			ys[6] = centerY + 0f * size;
			xs[7] = centerX + 0.33f * size;
			ys[7] = centerY + 0f * size;
			xs[8] = centerX + 0.33f * size;
			ys[8] = centerY - 0.5f * size;
			xs[9] = centerX - 0.25f * size;
			ys[9] = centerY + 0.5f * size;
			xs[10] = centerX - 0.25f * size;
			ys[10] = centerY + 0.166f * size;
			xs[11] = centerX + 0.25f * size;
			ys[11] = centerY + 0.166f * size;
			xs[12] = centerX + 0.25f * size;
			ys[12] = centerY + 0.5f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			renderer.DrawSegment(batcher, xs[2], ys[2], xs[3], ys[3], brightness);
			renderer.DrawSegment(batcher, xs[3], ys[3], xs[4], ys[4], brightness);
			renderer.DrawSegment(batcher, xs[4], ys[4], xs[0], ys[0], brightness);
			renderer.DrawSegment(batcher, xs[5], ys[5], xs[6], ys[6], brightness);
			renderer.DrawSegment(batcher, xs[6], ys[6], xs[7], ys[7], brightness);
			renderer.DrawSegment(batcher, xs[7], ys[7], xs[8], ys[8], brightness);
			renderer.DrawSegment(batcher, xs[9], ys[9], xs[10], ys[10], brightness);
			renderer.DrawSegment(batcher, xs[10], ys[10], xs[11], ys[11], brightness);
			renderer.DrawSegment(batcher, xs[11], ys[11], xs[12], ys[12], brightness);
			// Dots on all thirteen points.
			for (int index = 0; index <= 12; index++)
			{
				renderer.DrawDot(batcher, xs[index], ys[index], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing the same outline as FileIcon with a gap in its right side,
	/// plus an arrow-like shape pushing out through that gap, inside the shared frame.
	/// </summary>
	public class DocumentIcon : ControlBase
	{
		public DocumentIcon(float y) : base(0f, y, 24f, 24f, 133u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			float size = 0.5f * Width;
			float[] xs = new float[22];
			float[] ys = new float[22];
			// Points 0 to 16 repeat the FileIcon outline with extra points 2, 3, 10 and 11 marking
			// gap ends; points 17 to 20 form a bar reaching 0.666 of the size to the right, and 21
			// is a point to its left.
			xs[0] = centerX - 0.5f * size;
			ys[0] = centerY - 0.5f * size;
			xs[1] = centerX + 0.5f * size;
			ys[1] = centerY - 0.5f * size;
			xs[2] = centerX + 0.5f * size;
			ys[2] = centerY - 0.334f * size;
			xs[3] = centerX + 0.5f * size;
			ys[3] = centerY - 0.166f * size;
			xs[4] = centerX + 0.5f * size;
			ys[4] = centerY + 0.5f * size;
			xs[5] = centerX - 0.334f * size;
			ys[5] = centerY + 0.5f * size;
			xs[6] = centerX - 0.5f * size;
			ys[6] = centerY + 0.334f * size;
			xs[7] = centerX - 0.33f * size;
			ys[7] = centerY - 0.5f * size;
			xs[8] = centerX - 0.33f * size;
			ys[8] = centerY + 0f * size;
			xs[9] = centerX + 0.33f * size;
			ys[9] = centerY + 0f * size;
			xs[10] = centerX + 0.33f * size;
			ys[10] = centerY - 0.166f * size;
			xs[11] = centerX + 0.33f * size;
			ys[11] = centerY - 0.334f * size;
			xs[12] = centerX + 0.33f * size;
			ys[12] = centerY - 0.5f * size;
			xs[13] = centerX - 0.25f * size;
			ys[13] = centerY + 0.5f * size;
			xs[14] = centerX - 0.25f * size;
			ys[14] = centerY + 0.166f * size;
			xs[15] = centerX + 0.25f * size;
			ys[15] = centerY + 0.166f * size;
			xs[16] = centerX + 0.25f * size;
			ys[16] = centerY + 0.5f * size;
			xs[17] = centerX + 0f * size;
			ys[17] = centerY - 0.33f * size;
			xs[18] = centerX + 0.666f * size;
			ys[18] = centerY - 0.33f * size;
			xs[19] = centerX + 0.666f * size;
			ys[19] = centerY - 0.166f * size;
			xs[20] = centerX + 0f * size;
			ys[20] = centerY - 0.166f * size;
			xs[21] = centerX - 0.25f * size;
			ys[21] = centerY - 0.25f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			// The right edge is drawn from 1 to 2 and then from 3 to 4, leaving a gap between 2
			// and 3 for the bar to pass through; likewise 9 to 10 and 11 to 12 leave a gap in the
			// inner shape.
			renderer.DrawSegment(batcher, xs[3], ys[3], xs[4], ys[4], brightness);
			renderer.DrawSegment(batcher, xs[4], ys[4], xs[5], ys[5], brightness);
			renderer.DrawSegment(batcher, xs[5], ys[5], xs[6], ys[6], brightness);
			renderer.DrawSegment(batcher, xs[6], ys[6], xs[0], ys[0], brightness);
			renderer.DrawSegment(batcher, xs[7], ys[7], xs[8], ys[8], brightness);
			renderer.DrawSegment(batcher, xs[8], ys[8], xs[9], ys[9], brightness);
			renderer.DrawSegment(batcher, xs[9], ys[9], xs[10], ys[10], brightness);
			renderer.DrawSegment(batcher, xs[11], ys[11], xs[12], ys[12], brightness);
			renderer.DrawSegment(batcher, xs[13], ys[13], xs[14], ys[14], brightness);
			renderer.DrawSegment(batcher, xs[14], ys[14], xs[15], ys[15], brightness);
			renderer.DrawSegment(batcher, xs[15], ys[15], xs[16], ys[16], brightness);
			renderer.DrawSegment(batcher, xs[17], ys[17], xs[18], ys[18], brightness);
			renderer.DrawSegment(batcher, xs[18], ys[18], xs[19], ys[19], brightness);
			renderer.DrawSegment(batcher, xs[19], ys[19], xs[20], ys[20], brightness);
			renderer.DrawSegment(batcher, xs[20], ys[20], xs[17], ys[17], brightness);
			// Two strokes from the bar's left corners to point 21 form a point on its left end.
			renderer.DrawSegment(batcher, xs[17], ys[17], xs[21], ys[21], brightness);
			renderer.DrawSegment(batcher, xs[21], ys[21], xs[20], ys[20], brightness);
			for (int index = 0; index <= 16; index++)
			{
				// The gap ends 2, 3, 10 and 11 get no dots, so the gaps stay open; points 17 to 20
				// get none either, and point 21 gets one separately.
				if (index != 2 && index != 3 && index != 10 && index != 11)
				{
					renderer.DrawDot(batcher, xs[index], ys[index], brightness);
				}
			}
			renderer.DrawDot(batcher, xs[21], ys[21], brightness);
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing a right-pointing triangle with dots on its corners, inside the
	/// shared frame.
	/// </summary>
	public class TriangleIcon : ControlBase
	{
		public TriangleIcon(float y) : base(0f, y, 24f, 24f, 134u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			float size = 0.5f * Width;
			float[] xs = new float[3];
			float[] ys = new float[3];
			// Tip at the right middle, base on the left edge of a glyph half the control's width;
			// with width 24 the tip is 6 right of centre and the base spans 6 above and below.
			xs[0] = centerX + 0.5f * size;
			ys[0] = centerY + 0f * size;
			xs[1] = centerX - 0.5f * size;
			ys[1] = centerY - 0.5f * size;
			xs[2] = centerX - 0.5f * size;
			ys[2] = centerY + 0.5f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			renderer.DrawSegment(batcher, xs[2], ys[2], xs[0], ys[0], brightness);
			for (int index = 0; index <= 2; index++)
			{
				renderer.DrawDot(batcher, xs[index], ys[index], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// 24×24 button at x = 0 drawing a path that starts at a left-pointing arrowhead and bends
	/// round the right side, inside the shared frame.
	/// </summary>
	public class FlagLeftIcon : ControlBase
	{
		public FlagLeftIcon(float y) : base(0f, y, 24f, 24f, 135u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			float size = 0.5f * Width;
			float[] xs = new float[8];
			float[] ys = new float[8];
			// Points 0 to 5 form the bent path from the upper left round to the bottom; 6 and 7
			// are the two ends of the arrowhead strokes that meet at point 0.
			xs[0] = centerX - 0.5f * size;
			ys[0] = centerY - 0.3f * size;
			xs[1] = centerX + 0.3f * size;
			ys[1] = centerY - 0.3f * size;
			xs[2] = centerX + 0.5f * size;
			ys[2] = centerY - 0.1f * size;
			xs[3] = centerX + 0.5f * size;
			ys[3] = centerY + 0.2f * size;
			xs[4] = centerX + 0.3f * size;
			ys[4] = centerY + 0.4f * size;
			xs[5] = centerX - 0.1f * size;
			ys[5] = centerY + 0.4f * size;
			xs[6] = centerX - 0.3f * size;
			ys[6] = centerY - 0.5f * size;
			xs[7] = centerX - 0.3f * size;
			ys[7] = centerY - 0.1f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			renderer.DrawSegment(batcher, xs[2], ys[2], xs[3], ys[3], brightness);
			renderer.DrawSegment(batcher, xs[3], ys[3], xs[4], ys[4], brightness);
			renderer.DrawSegment(batcher, xs[4], ys[4], xs[5], ys[5], brightness);
			// Both arrowhead strokes start at point 0, so the head points left from the start of
			// the path.
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[6], ys[6], brightness);
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[7], ys[7], brightness);
			for (int index = 0; index <= 7; index++)
			{
				renderer.DrawDot(batcher, xs[index], ys[index], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
	/// <summary>
	/// Mirror image of FlagLeftIcon across the vertical centre line: every x offset has its sign
	/// flipped and the y offsets are unchanged, so the arrowhead points right.
	/// </summary>
	public class FlagRightIcon : ControlBase
	{
		public FlagRightIcon(float y) : base(0f, y, 24f, 24f, 136u)
		{
		}

		public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteXoriginal, float controlAbsoluteYoriginal, float pointerOverHighlightPercentage)
		{
			ResultsOverlay renderer = GameSession.Instance.Renderer;
			float brightness = ToolbarIcons.GetLineBrightness(parentPanelForm, pointerOverHighlightPercentage);
			float centerX = controlAbsoluteXoriginal + Width * 0.5f;
			float centerY = controlAbsoluteYoriginal + Height * 0.5f;
			float size = 0.5f * Width;
			float[] xs = new float[8];
			float[] ys = new float[8];
			xs[0] = centerX + 0.5f * size;
			ys[0] = centerY - 0.3f * size;
			xs[1] = centerX - 0.3f * size;
			ys[1] = centerY - 0.3f * size;
			xs[2] = centerX - 0.5f * size;
			ys[2] = centerY - 0.1f * size;
			xs[3] = centerX - 0.5f * size;
			ys[3] = centerY + 0.2f * size;
			xs[4] = centerX - 0.3f * size;
			ys[4] = centerY + 0.4f * size;
			xs[5] = centerX + 0.1f * size;
			ys[5] = centerY + 0.4f * size;
			xs[6] = centerX + 0.3f * size;
			ys[6] = centerY - 0.5f * size;
			xs[7] = centerX + 0.3f * size;
			ys[7] = centerY - 0.1f * size;
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[1], ys[1], brightness);
			renderer.DrawSegment(batcher, xs[1], ys[1], xs[2], ys[2], brightness);
			renderer.DrawSegment(batcher, xs[2], ys[2], xs[3], ys[3], brightness);
			renderer.DrawSegment(batcher, xs[3], ys[3], xs[4], ys[4], brightness);
			renderer.DrawSegment(batcher, xs[4], ys[4], xs[5], ys[5], brightness);
			// Both arrowhead strokes start at point 0, which here lies on the right side.
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[6], ys[6], brightness);
			renderer.DrawSegment(batcher, xs[0], ys[0], xs[7], ys[7], brightness);
			for (int index = 0; index <= 7; index++)
			{
				renderer.DrawDot(batcher, xs[index], ys[index], brightness);
			}
			ToolbarIcons.DrawFrame(batcher, controlAbsoluteXoriginal, controlAbsoluteYoriginal, Width, Height, brightness, pointerOverHighlightPercentage, false);
		}
	}
}
