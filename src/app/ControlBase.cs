/*
 * Base for widgets that draw themselves. DrawWidget and DrawWidgetOverlay pass the widget's screen
 * position and highlight percent to the abstract Draw and the optional DrawOverlay. Each control
 * also carries a label id, defaulting to TextTable.DefaultId.
 */
using System;

public abstract class ControlBase : Widget
{
   private uint labelId;

   public ControlBase( float x, float y, float width, float height ) :
      this( x, y, width, height, TextTable.DefaultId )
   {
   }

   public ControlBase( float x, float y, float width, float height, uint labelId ) :
      base( x, y, width, height )
   {
      this.labelId = labelId;
   }

   public uint LabelId { get { return this.labelId; } set { this.labelId = value; } }

   public abstract void Draw( UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage );

   /// <summary>
   /// Does nothing unless a subclass overrides it.
   /// </summary>
   public virtual void DrawOverlay( UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage ) {}

   internal override void DrawWidget( UiScreen screen, SpriteBatch batch )
   {
      // Position and highlight come from Widget, so subclasses only draw.
      this.Draw( screen, batch, this.ScreenX, this.ScreenY, this.HighlightPercent );
   }

   internal override void DrawWidgetOverlay( UiScreen screen, ISpriteBatch batch )
   {
      this.DrawOverlay( screen, batch, this.ScreenX, this.ScreenY, this.HighlightPercent );
   }
}
