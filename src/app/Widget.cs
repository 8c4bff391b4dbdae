/*
 * Base for every child control. It stores a position relative to its owning panel, a size,
 * visibility, enabled and focus flags, and a highlight level. ScreenX and ScreenY add the panel's
 * computed origin to the local offsets, and HitTest uses them. Only the panel sets the panel link,
 * through SetPanel, and the input hooks do nothing until a subclass overrides them.
 */
using System;

public abstract class Widget
{
   private float x;
   private float y;
   private float width;
   private float height;
   private bool isVisible;
   private bool isEnabled;
   private float highlight;
   private IWidget panel;
   private bool hasFocus;

   public Widget( float x, float y, float width, float height )
   {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
      this.isVisible = true;
      this.isEnabled = true;
      this.highlight = 0.0f;
      this.panel = null;
   }

   public float X { get { return this.x; } set { this.x = value; } }
   public float Y { get { return this.y; } set { this.y = value; } }
   public float Width { get { return this.width; } set { this.width = value; } }
   public float Height { get { return this.height; } set { this.height = value; } }
   public bool IsVisible { get { return this.isVisible; } set { this.isVisible = value; } }
   public bool IsEnabled { get { return this.isEnabled; } set { this.isEnabled = value; } }
   public IWidget Panel { get { return this.panel; } }
   public float HighlightPercent { get { return this.highlight; } }
   public bool HasFocus { get { return this.hasFocus; } internal set { this.hasFocus = value; } }

   public float ScreenX
   {
      get
      {
         if( this.panel == null )
            return this.x;
         // For example, a panel at ComputedX 100 with X 15 gives a ScreenX of 115.
         return this.panel.ComputedX + this.x;
      }
   }

   public float ScreenY
   {
      get
      {
         if( this.panel == null )
            return this.y;
         return this.panel.ComputedY + this.y;
      }
   }

   public virtual bool IsInteractive { get { return this.isVisible && this.isEnabled; } }

   public virtual bool HitTest( float pointX, float pointY )
   {
      // A hidden widget never hits; a disabled one still can, though FindItem filters it out
      // through IsInteractive.
      if( !this.isVisible )
         return false;

      return pointX >= this.ScreenX && pointX <= this.ScreenX + this.width && pointY >= this.ScreenY && pointY <= this.ScreenY + this.height;
   }

   internal void SetPanel( IWidget owner )
   {
      this.panel = owner;
   }

   internal void AdjustHighlight( float step )
   {
      // Clamped to 0..100. UpdateHighlights passes +step or -step on each call, so with step 10 a
      // widget starting at 0 reaches full highlight after ten updates as hovered.
      this.highlight += step;
      if( this.highlight < 0.0f )
         this.highlight = 0.0f;
      if( this.highlight > 100.0f )
         this.highlight = 100.0f;
   }

   internal virtual void OnEngaged( UiScreen screen ) {}
   internal virtual void OnChar( char character ) {}
   internal virtual void OnBackspace() {}

   internal abstract void DrawWidget( UiScreen screen, SpriteBatch batch );
   internal abstract void DrawWidgetOverlay( UiScreen screen, ISpriteBatch batch );
}
