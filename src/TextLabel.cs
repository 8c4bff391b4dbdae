/*
 * A sized, non-solid text box shows editable text in one of the Colors values at a percentage
 * alpha. Text, colour and alpha are read from and written to settings, and each editor change is
 * snapshotted and reported through World.OnPropertyChanged. GetScreenRect turns the alpha
 * percentage into a fraction and projects the box corners. DrawOverlay uses that rectangle to draw
 * the text centred and wrapped, and Render only draws a marker sprite while editing.
 */
using System;
using System.Text;

using SimpleEngineDotNet;

class TextLabel : SizedEntity
{
  public const uint TextLayer = 3u;
  public const float DefaultOffset = -5f;

  StringBuilder sbText;
  Colors cTextColor;
  float rAlphaPercentage;

  protected const string TextKey = "text";
  protected const string SizeKey = "size";
  protected const string ColorKey = "color";
  protected const string AlphaPercentageKey = "alphapercentage";

  public TextLabel(Level level, float x, float y, float width, float height, string text, Colors textColor, float alphaPercentage) : base(level, x, y, width, height)
  {
    sbText = new StringBuilder(text);
    cTextColor = textColor;
    rAlphaPercentage = alphaPercentage;
    Validate();
  }

  public TextLabel(Level level, ISettingsReader reader) : base(level, reader)
  {
    // Missing text reads as empty, while a missing alpha reads as 0, which Validate rejects with
    // an EntityDefinitionException.
    sbText = new StringBuilder(reader.ReadString(StringTable.Get(12241), ""));
    // Enum.Parse throws if the stored colour text is not a Colors name.
    cTextColor = (Colors)Enum.Parse(typeof(Colors), reader.ReadString(StringTable.Get(11789), StringTable.Get(11787)));
    rAlphaPercentage = reader.ReadFloat(StringTable.Get(11830), 0f);
    Validate();
  }

  public override void SaveState(ISettingsWriter writer)
  {
    base.SaveState(writer);
    writer.WriteString(StringTable.Get(12241), sbText.ToString());
    writer.WriteString(StringTable.Get(11789), TextColor.ToString());
    writer.WriteFloat(StringTable.Get(11830), rAlphaPercentage);
  }

  [Editor(165u, Format = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 ,.?/!%()[]{}<>:;-+=", MaxLength = 50u)]
  public string Text
  {
    get { return sbText.ToString(); }
    set
    {
      if (sbText.ToString() != value)
      {
        TextLabel previous = (TextLabel)Snapshot();
        // A new builder replaces the old one instead of being edited in place, and the string
        // comparison above skips identical text.
        sbText = new StringBuilder(value);
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  [Editor(167u)]
  public Colors TextColor
  {
    get { return cTextColor; }
    set
    {
      if (cTextColor != value)
      {
        TextLabel previous = (TextLabel)Snapshot();
        cTextColor = value;
        Validate();
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  [Editor(168u)]
  public float AlphaPercentage
  {
    get { return rAlphaPercentage; }
    set
    {
      // Validate runs after the new value is stored, so a value of 0 or below throws before World
      // is notified.
      if (rAlphaPercentage != value)
      {
        TextLabel previous = (TextLabel)Snapshot();
        rAlphaPercentage = value;
        Validate();
        World.OnPropertyChanged(this, previous);
      }
    }
  }

  void Validate()
  {
    if (Width <= 0f || Height <= 0f)
    {
      throw new EntityDefinitionException(StringTable.Get(12252));
    }
    // Alpha is a percentage, and only positive values pass; values above 100 are not checked here.
    if (rAlphaPercentage <= 0f)
    {
      throw new EntityDefinitionException(StringTable.Get(11814));
    }
  }

  public override GameEntity CopyAt(Vector offset)
  {
    return new TextLabel(World, PositionX + offset.X, PositionY + offset.Y, Width, Height, sbText.ToString(), cTextColor, rAlphaPercentage);
  }

  public override string Description { get { return StringTable.Get(11592); } }

  public override void Simulate(float gameTime)
  {
  }

  public override void Render(IRenderContext context, IMeshWriter mesh, bool editing)
  {
    if (editing)
    {
      float alpha, left, top, right, bottom;
      GetScreenRect(context, out alpha, out left, out top, out right, out bottom);
      context.DrawSpriteAlpha(mesh, 7u, PositionX, PositionY, Width, Height, FixedValues.Setting17, new Rgba(0, 255, 255, 128));
    }
  }

  public override void DrawOverlay(IRenderContext context, ISpriteBatch batch, bool editing)
  {
    float alpha, left, top, right, bottom;
    GetScreenRect(context, out alpha, out left, out top, out right, out bottom);
    float width = right - left;
    float height = bottom - top;
    // Text size is 80 percent of the projected box height; for example, a box 50 units tall gets
    // text of size 40.
    float size = height * 0.8f;
    alpha = context.ScaleToPixels(alpha);
    // In the editor, an empty label draws a placeholder string from StringTable in the same box;
    // the real text is drawn afterwards in every case.
    if (editing && sbText.Length == 0)
    {
      batch.DrawWrappedText(3u, size, left, top, width, height, new StringBuilder(StringTable.Get(12284)), SpriteFlags.Centered, Alignment.Center, new Rgba(cTextColor, alpha), false, null);
    }
    batch.DrawWrappedText(3u, size, left, top, width, height, sbText, SpriteFlags.Centered, Alignment.Center, new Rgba(cTextColor, alpha), false, 2f);
  }

  void GetScreenRect(IRenderContext context, out float alpha, out float left, out float top, out float right, out float bottom)
  {
    // A stored alpha of 75 becomes 0.75 here; only the two corners are projected, so width and
    // height come from their projected difference.
    alpha = rAlphaPercentage / 100f;
    left = PositionX;
    top = PositionY;
    right = PositionX + Width;
    bottom = PositionY + Height;
    context.Project(ref left, ref top);
    context.Project(ref right, ref bottom);
  }

  public override bool IsSolid { get { return false; } }
  public override bool IsInteractive { get { return false; } }

  public override void HandleEvent(RatController rat, IMotionTracker tracker)
  {
  }
}
