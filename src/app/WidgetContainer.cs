/*
 * Lays out and drives screen-space UI against the game's bounds: a region docked to an edge, a
 * text widget that grows and tints as its highlight rises, and a container that anchors itself,
 * stacks its children vertically and routes keyboard, gamepad, pointer and character input to
 * them. Show resets the container's state and picks the first focus and text target. Tick animates
 * highlights every frame and reads input only once TransitionPercent reaches 100 and no dialog is
 * open. Render draws the underlay, children and foreground in that order. Four child references
 * (hovered, focused, selected, engaged) hold the pointer target, navigation target, text-entry
 * target and toggled child.
 */
using System;
using System.Collections.Generic;

public abstract class DockedRegion : IWidget
{
   /// <summary>
   /// Sentinel width meaning "span the full game bounds"; Width and ComputedX compare the stored
   /// width against this exact value.
   /// </summary>
   public const float Auto = -1e+06f;
   public DockedRegion.DockSide Edge { get { return this.edge; } }
   public DockedRegion.DockAlignment Alignment { get { return this.alignment; } }
   public float Offset { get { return this.offset; } set { this.offset = value; } }

   public enum DockSide
   {
      Near = 0,
      Far = 1,
      Center = 2,
   }

   public enum DockAlignment
   {       
      Start = 0,
      Center = 1,
      End = 2,
   }

   private DockedRegion.DockSide edge;
   private DockedRegion.DockAlignment alignment;
   private float width;
   private float height;
   private float offset;
   
   /// <summary>
   /// Height-only form: width is the Auto sentinel and alignment is Start, so the region covers the
   /// full bounds width.
   /// </summary>
   public DockedRegion( DockedRegion.DockSide side, float height ) :
      this( side, -1e+06f, height, DockAlignment.Start )
   {
   }

   public DockedRegion( DockedRegion.DockSide side, float width, float height, DockedRegion.DockAlignment alignment )
   {
      this.edge = side;
      this.alignment = alignment;

      this.width = width;
      this.height = height;
      
      this.Offset = 0.0f;
   }

   /// <summary>
   /// Horizontal placement inside GameEngine.Instance.Game.Bounds: an Auto width pins to the left
   /// edge, otherwise alignment decides. With Left 0, Width 800 and width 200, Center gives 0 +
   /// (800 - 200) / 2 = 300 and End gives Right - 200 = 600.
   /// </summary>
   public override float ComputedX
   {
      get 
      {
         IBounds area = GameEngine.Instance.Game.Bounds;
            
         if( this.width == -1e+06f )
            return area.Left;
         else
         {
            if( this.alignment == DockedRegion.DockAlignment.Start )
               return area.Left;
            else
               if( this.alignment == DockedRegion.DockAlignment.Center )
                  return area.Left + ( ( area.Width - this.width ) / 2.0f ); 
               else
                  return area.Right - this.width;
         }
      }
   }

   /// <summary>
   /// Offset moves the region toward the middle from its edge: Near adds it below the top, Far
   /// subtracts it above the bottom, and Center shifts the centred position down by it.
   /// </summary>
   public override float ComputedY
   {
      get
      {
         if( this.edge == DockedRegion.DockSide.Near )
            return GameEngine.Instance.Game.Bounds.Top + this.Offset;
         else if( this.edge == DockedRegion.DockSide.Center )
            return GameEngine.Instance.Game.Bounds.Top + ( GameEngine.Instance.Game.Bounds.Height - this.Height ) / 2.0f + this.Offset;
         else
            return GameEngine.Instance.Game.Bounds.Bottom - this.Height - this.Offset;
      }
   }

   public override float Width
   {
      get
      {
         // Auto width resolves to the live bounds width on every read, so it follows bounds
         // changes with no resize call.
         if( this.width == -1e+06f)
            return GameEngine.Instance.Game.Bounds.Width;
         else
            return this.width;
      }
      set
      {
         this.width = value;
      }
   }

   public override float Height
   {
      get { return this.height; }
      set { this.height = value; }
   }
}

public class ScalableWidget : LabelElement
{
   /// <summary>
   /// Colour that Draw blends toward as highlight rises; taken from the highlight spec's
   /// HoverColor.
   /// </summary>
   private Rgba overlay;
   /// <summary>
   /// Size multiplier reached at full highlight; taken from the spec's HoverScale.
   /// </summary>
   private float scale;

   public ScalableWidget( PanelLayout2 layout ) :
      this( layout, TextTable.DefaultId )
   {      
   }

   public ScalableWidget( PanelLayout2 layout, uint textId ) :
      this( layout.HighlightStyle, textId )
   {
   }

   public ScalableWidget( PanelLayout2.HighlightSpec spec ) :
      this( spec, TextTable.DefaultId )
   {
   }

   /// <summary>
   /// The other three constructors all end here, so every instance copies its hover colour and
   /// scale from a HighlightSpec.
   /// </summary>
   public ScalableWidget( PanelLayout2.HighlightSpec spec, uint textId ) :
      base( spec, textId )
   {
      this.overlay = spec.HoverColor;
      this.scale = spec.HoverScale;
   }

   public Rgba Overlay
   {
      get { return this.overlay; }
      set { this.overlay = value; }
   }

   public float Scale
   {
      get { return this.scale; }
      set { this.scale = value; }
   }

   /// <summary>
   /// Interpolates from Size at 0 percent to Size * Scale at 100 percent. With Size 20, Scale 1.2
   /// and percent 50: 20 + 20 * 0.2 * 0.5 = 22.
   /// </summary>
   public float ScaledWidth( float percent )
   {
      return( this.Size + ( this.Size * ( this.Scale - 1.0f ) * ( percent / 100.0f ) ) );
   }

   public override void Update( WidgetContainer container, float x, float y, bool focused )
   {
   }

   /// <summary>
   /// Highlight serves both as the colour blend percent and as the size percent passed to
   /// ScaledWidth. The disabled tint is applied after the hover blend, and alpha is scaled last by
   /// the container's transition.
   /// </summary>
   public override void Draw( WidgetContainer container, ISpriteBatch batch, float x, float y, float highlight )
   {
      Rgba color = this.Color;
      if( highlight > 0.0f )
         color = color.LerpPercent( this.overlay, highlight );

      if( !this.IsEnabled )
         color = this.ToDisabledColor( color );

      batch.DrawWrappedText( this.TextId, this.ScaledWidth( highlight ), x, y, this.Width, this.Height, this.Text, this.Alignment, this.Font, color.ScaleAlphaPercent( container.TransitionPercent ), false, this.Spacing );
   }   

   /// <summary>
   /// Only enabled widgets can take focus or keyboard navigation.
   /// </summary>
   public override bool IsInteractive { get { return this.IsEnabled; } }

   /// <summary>
   /// Bounds test is inclusive on all four edges; a disabled widget never reports a hit.
   /// </summary>
   public override bool HitTest( WidgetContainer container, float x, float y, float pointX, float pointY )
   {
      if( !this.IsEnabled )
         return( false );

      if( pointX < x )
         return( false );

      if( pointX > ( x + this.Width ) )
         return( false );

      if( pointY < y )
         return( false );

      if( pointY > ( y + this.Height ) )
         return( false );

      return( true );
   }
}

public abstract class WidgetContainer : IInputSink 
{
   /// <summary>
   /// Ticks per second used to turn PressScale into a per-tick highlight step.
   /// </summary>
   private const int FrameRate = 60;
   /// <summary>
   /// Ticks a held stick must stay down between automatic focus steps.
   /// </summary>
   private const int RepeatInterval = 20;
   /// <summary>
   /// Negative start value makes the first auto-repeat wait longer: from -3 it takes 23 ticks to
   /// reach 20, then 20 ticks after each step.
   /// </summary>
   private const int RepeatStart = -3;

   public abstract void Activate();
   public new virtual void OnEnter() {}
   public virtual void OnShowing() {}
   public virtual void OnShown() {}
   public virtual void OnUpdating() {}
   public virtual void OnUpdated() {}
   public virtual void OnLateUpdate() {}
   public virtual void OnSelected( ChildWidget child ) {}
   public virtual void OnDeselected( ChildWidget child ) {}
   public virtual void OnValueChanged( ChildWidget child ) {}
   public virtual void OnTextEdited( ChildWidget child ) {}
   /// <summary>
   /// Default background submits solid black to the batch.
   /// </summary>
   public virtual void DrawBackground( ISpriteBatch batch ) 
   {
      batch.Submit( new Rgb( (byte) 0, (byte) 0, (byte) 0 ) );
   }

   /// <summary>
   /// Default frame is a white grid at alpha 16, faded with the container's transition.
   /// </summary>
   public virtual void DrawFrame( ISpriteBatch batch, float x, float y, float width, float height )
   {
      batch.DrawGrid( x, y, width, height, Alignment.TopLeft, new Rgba( (byte)255, (byte)255, (byte)255, (byte)16 ).ScaleAlphaPercent( this.TransitionPercent ) );
   }

   public virtual void DrawForeground( ISpriteBatch batch, float x, float y, float width, float height ) {}
   public virtual void OnFocusChanged( ChildWidget previous, ChildWidget next ) {}
   /// <summary>
   /// Vertical flags take bits 1 and 2, horizontal flags take bits 4 and 8, and several names alias
   /// 0 for top-left. CenterBoth (5) is VerticalCenter | HorizontalCenter, and CenterEnd (9) is
   /// VerticalCenter | HorizontalEnd.
   /// </summary>
   [Flags] public enum AnchorFlags
   {
      Unset = 0,
      Default = 0,
      VerticalCenterAlt = 1,
      CenterBoth = 5,
      CenterEnd = 9,
      Start = 0,
      VerticalCenter = 1,
      VerticalEnd = 2,
      Origin = 0,
      HorizontalCenter = 4,
      HorizontalEnd = 8,
   }

   public WidgetContainer( PanelLayout2 layout ) : 
      this( layout.Metrics )
   {
      
   }

   /// <summary>
   /// Margins are mapped from the metrics: HorizontalSpacing becomes the left margin,
   /// VerticalSpacing the top, HorizontalPadding the right and VerticalPadding the bottom.
   /// </summary>
   public WidgetContainer( PanelLayout2.WindowMetrics metrics )
   {
      this.hovered = null;
      this.focused = null;
      this.selected = null;
      this.engaged = null;
      this.entered = false;
      this.width = metrics.Width;
      this.height = metrics.Height;
      this.marginLeft = metrics.HorizontalSpacing;
      this.marginTop = metrics.VerticalSpacing;
      this.marginRight = metrics.HorizontalPadding;
      this.marginBottom = metrics.VerticalPadding;
      this.anchor = metrics.Alignment;
      this.upRepeat = 0;
      this.downRepeat = 0;             
   }

   private List<ChildWidget> children = new List<ChildWidget>();
   /// <summary>
   /// Optional screen that Show, Tick, Hide, Render and the pointer handlers forward to.
   /// </summary>
   private UiScreen owner;
   /// <summary>
   /// Last child found under the pointer; UpdateHover never clears it when the pointer leaves, only
   /// Hide does.
   /// </summary>
   private ChildWidget hovered;
   /// <summary>
   /// Navigation target that receives Activate, Increment and Decrement.
   /// </summary>
   private ChildWidget focused;
   /// <summary>
   /// Text-entry target that receives typed characters and Backspace; UpdateInput drops it if it is
   /// no longer a text input.
   /// </summary>
   private ChildWidget selected;
   /// <summary>
   /// Child that was activated and not yet toggled off; a second activation of the same child fires
   /// OnDeselected.
   /// </summary>
   private ChildWidget engaged;
   private bool entered;
   private float width;
   private float height;
   private float marginLeft;
   private float marginTop;
   private float marginRight;
   private float marginBottom;
   private WidgetContainer.AnchorFlags anchor;
   private int upRepeat;
   private int downRepeat;

   /// <summary>
   /// Duplicates are ignored. When stacking, the child's own OffsetY is added below the lowest
   /// existing child, but the first child is forced to 0. Example: existing bottoms at 30 and 50
   /// and a new OffsetY of 10 give 60.
   /// </summary>
   protected void AddChild( ChildWidget child, bool stack = true )
   {
      if( this.children.Contains( child ) )
         return;

      if( stack )
      {
         float? bottom = this.ChildrenBottom;
         if( !bottom.HasValue )
            child.OffsetY = 0.0f;
         else
            child.OffsetY = child.OffsetY + bottom.Value;
      }

      this.children.Add( child );
      child.SetParent( this );
   }

   protected void SetOwner( UiScreen screen )
   {
      this.owner = screen;
   }

   public void SetSize( float width, float height )
   {
      this.width = width;
      this.height = height;
   }

   public void SetMargins( float left, float top, float right, float bottom )
   {
      this.marginLeft = left;
      this.marginTop = top;
      this.marginRight = right;
      this.marginBottom = bottom;
   }

   public WidgetContainer.AnchorFlags Anchor { get { return this.anchor; } set { this.anchor = value; } }
   public float Width { get { return this.width; } set { this.width = value; } }
   public float Height { get { return this.height; } set { this.height = value; } }
   public float MarginLeft { get { return this.marginLeft; } set { this.marginLeft = value; } }
   public float MarginRight { get { return this.marginRight; } set { this.marginRight = value; } }
   public float MarginTop { get { return this.marginTop; } set { this.marginTop = value; } }
   public float MarginBottom { get { return this.marginBottom; } set { this.marginBottom = value; } }

   /// <summary>
   /// Horizontal anchor inside the game bounds, or 0 when no game exists. HorizontalCenter is
   /// tested before HorizontalEnd, so centring wins if both are set. With Left 0, Width 1280,
   /// margins 40/40 and Width 400: centre is 40 + (1280 - 80 - 400) / 2 = 440, and end is 1280 - 40
   /// - 400 = 840.
   /// </summary>
   public float ResolvedX
   {
      get
      {
         if( GameEngine.Instance.Game == null )
            return 0.0f;

         IEntityPool game = GameEngine.Instance.Game;

         if( ( this.anchor & WidgetContainer.AnchorFlags.HorizontalCenter ) != 0 )
            return game.Bounds.Left + this.marginLeft + ( ( game.Bounds.Width - this.marginLeft - this.marginRight - this.Width ) / 2.0f );
         else 
            if( ( this.anchor & WidgetContainer.AnchorFlags.HorizontalEnd ) != 0 )
               return game.Bounds.Left + game.Bounds.Width - this.marginRight - this.Width;
            else
               return game.Bounds.Left + this.marginLeft;
      }
   }

   /// <summary>
   /// Vertical counterpart of ResolvedX; VerticalCenter takes precedence over VerticalEnd.
   /// </summary>
   public float ResolvedY
   {
      get
      {
         if( GameEngine.Instance.Game == null )
            return 0.0f;

         IEntityPool game = GameEngine.Instance.Game;

         if( ( this.anchor & WidgetContainer.AnchorFlags.VerticalCenter ) != 0 )
            return game.Bounds.Top + this.marginTop + ( ( game.Bounds.Height - this.marginTop - this.marginBottom - this.Height ) / 2.0f );
         else
            if( ( this.anchor & WidgetContainer.AnchorFlags.VerticalEnd ) != 0 )
               return game.Bounds.Top +  game.Bounds.Height - this.marginBottom - this.Height;
            else
               return game.Bounds.Top + this.marginTop;
      }
   }

   public override void ClearFocus()
   {
      this.SetFocus( null, true );
   }

   /// <summary>
   /// Null clears focus and reports the change unless silent. A child not in the list, or one that
   /// is not interactive, leaves focus unchanged. Silent still moves focus but skips OnFocusChanged
   /// and OnFocusReceived, which are both given the old focus before it is replaced.
   /// </summary>
   public void SetFocus( ChildWidget child, bool silent = false )
   {
      if( child == null )
      {
         if( !silent && this.focused != null )
            this.OnFocusChanged( this.focused, null );

         this.focused = null;
         return;
      }

      foreach( ChildWidget item in this.children )
         if( item == child )
         {
            if( child.IsInteractive )
            {               
               if( !silent && this.focused != item )
               {
                  this.OnFocusChanged( this.focused, item );
                  item.OnFocusReceived( this, this.focused );
               }
               this.focused = item;
            }
            return;
         }
   }

   public bool IsFocused( ChildWidget child )
   {
      return( child == this.focused );
   }

   public bool IsSelected( ChildWidget child )
   {
      return( child == this.selected );
   }

   public uint ChildCount { get { return( (uint) this.children.Count ); } }

   /// <summary>
   /// Out-of-range indexes return null rather than throwing.
   /// </summary>
   public ChildWidget GetChild( uint index )
   {
      if( index >= this.children.Count )
         return( null );

      return( this.children[ (int) index ] );
   }
      
   private void UpdateHighlights()
   {
      // Per-tick highlight change: with PressScale 1 it is 100 / 1 / 60 ≈ 1.67, so a full rise
      // takes about 60 ticks.
      float step = 100.0f / this.PressScale / FrameRate;
      foreach( ChildWidget child in this.children )
        if( ( this.HasFocus( child ) || !child.IsInteractive && child == this.hovered )
           && this.IsActive )
           child.AdjustHighlight( step );
        else
           child.AdjustHighlight( -step );
   }

   /// <summary>
   /// While an opaque background screen is present and this container is still transitioning in,
   /// that screen is drawn in place of the plain background. The frame is drawn in both branches.
   /// </summary>
   public virtual void DrawUnderlay( ISpriteBatch batch, float x, float y, float width, float height )
   {
      if( this.BackgroundScreen != null && !this.BackgroundScreen.IsTransparent && this.IsActive && this.TransitionPercent < 100.0f )
      { 
         this.BackgroundScreen.Render( batch );

         this.DrawFrame( batch, x, y, width, height );
      }
      else
      {
         this.DrawBackground( batch );
         this.DrawFrame( batch, x, y, width, height );
      }
   }

   /// <summary>
   /// Order matters: OnEnter runs only on the first Show, and the owner is shown before OnShowing.
   /// Engaged state and highlights are reset before hover, focus and text selection are chosen.
   /// </summary>
   public override void Show()
   {
      if( !this.entered )
      {
         this.OnEnter();
         this.entered = true;
      }
      if( this.owner!= null)
         this.owner.Show();
      this.OnShowing();

      engaged = null;

      this.ResetHighlights();

      IPlayerStats stats = GameEngine.Instance.GameSurface;

      // The loop does not stop at the first hit, so when children overlap the last one under the
      // pointer becomes hovered.
      foreach( ChildWidget child in this.children )
         if( child.HitTest( this, this.ChildX( child ), this.ChildY( child ), stats.PointerX, stats.PointerY ) )
            this.hovered = child;

      this.upRepeat = RepeatStart;
      this.downRepeat = RepeatStart;

      // Focus starts at child 0. If it cannot take focus, FocusNext searches forward, and coming
      // back around to child 0 means nothing is interactive, so focus is cleared.
      if( this.children.Count > 0 )
      {
         this.focused = this.children[ 0 ];

         if( !this.focused.IsInteractive )
         {
            this.FocusNext();
            if( this.focused == this.children[ 0 ] )
               this.focused = null;
         }

         this.SelectFirstTextInput();
      }
      this.OnShown();
   }

   public override void Tick()
   {
      if( this.owner != null)
         this.owner.Tick();
      this.OnUpdating();
      this.UpdateHighlights();
      // Highlights still animate during a transition, but children receive no input until it
      // completes and no dialog is open.
      if( this.TransitionPercent >= 100.0f && !this.IsDialogOpen )
         this.UpdateInput();
      this.OnUpdated();
      this.OnLateUpdate();
   }

   public override void Hide()
   {
      if( this.owner != null)
         this.owner.Hide();
      // Clearing hover before one highlight step starts fading any child that was lit only by
      // hover.
      this.hovered = null;
      this.UpdateHighlights();
   }

   public override void Unload() {}

   public override void Render( ISpriteBatch batch )
   {
      this.DrawUnderlay( batch, this.ResolvedX, this.ResolvedY, this.Width, this.Height );

      this.DrawChildren( batch );

      this.DrawForeground( batch, this.ResolvedX, this.ResolvedY, this.Width, this.Height );

      // A transparent background screen is drawn last so it sits above this container while it is
      // still visible.
      if( this.BackgroundScreen != null && this.BackgroundScreen.IsTransparent && this.BackgroundScreen.TransitionPercent > 0.0f )
         this.BackgroundScreen.Render( batch );

      if( this.owner != null )
         owner.Render(batch);
   }
      
   public override bool IsOpened { get { return( this.TransitionPercent >= 100.0f ); } }

   /// <summary>
   /// Input before the transition completes is dropped. Up and down move focus and make a newly
   /// focused text input the typing target.
   /// </summary>
   public override void HandleKeyDown( ButtonCode button )
   {
      if( this.TransitionPercent < 100.0f )
         return;

      ChildWidget previous;
      switch( button )
      {
         case ButtonCode.ArrowUp:
         case ButtonCode.DPadUp:
         case ButtonCode.LeftStickUp:
         case ButtonCode.RightStickUp:
            previous = this.focused;
            this.FocusPrevious();
            this.OnNavigated( previous, true );
            if( this.focused != null && this.focused.IsTextInput )
               this.selected = this.focused;
            return;
         case ButtonCode.ArrowDown:
         case ButtonCode.DPadDown:
         case ButtonCode.LeftStickDown:
         case ButtonCode.RightStickDown:
            previous = this.focused;
            this.FocusNext();
            this.OnNavigated( previous, false );
            if( this.focused != null && this.focused.IsTextInput )
               this.selected = this.focused;
            return;
         case ButtonCode.ArrowLeft:
         case ButtonCode.DPadLeft:
         case ButtonCode.LeftStickLeft:
         case ButtonCode.RightStickLeft:
            if( this.focused != null )
                  this.focused.Decrement();
            return;
         case ButtonCode.ArrowRight:
         case ButtonCode.DPadRight:
         case ButtonCode.LeftStickRight:
         case ButtonCode.RightStickRight:
            if( this.focused != null )
                this.focused.Increment();
            return;
         case ButtonCode.Enter:
         case ButtonCode.Space:
         case ButtonCode.ButtonA:
         case ButtonCode.ButtonX:
         case ButtonCode.ButtonY:
         case ButtonCode.ButtonStart:
            // Space is ignored while a text input is selected, so it reaches the input through
            // HandleChar instead of triggering activation.
            if( button == ButtonCode.Space && this.selected != null )
               return;
            
            // With a focused child, the activation keys activate it, report it and toggle its
            // engaged state. Without one, only Enter falls back to the selected text input, and
            // that path does not touch the engaged state.
            if( this.focused != null )
            {
               this.focused.Activate();
               this.OnSelected( this.focused );
               this.ToggleEngaged( this.focused );
               return;
            }
            else
               if( this.selected != null && button == ButtonCode.Enter )
               {
                  this.selected.Activate();
                  this.OnSelected( this.selected );
                  return;
               }
               return;
         case ButtonCode.MouseLeft:
            {
               IPlayerStats stats = GameEngine.Instance.GameSurface;
               this.ClickAt( stats.PointerX, stats.PointerY );
               return;
            }
         // Backspace edits the selected text input and moves focus to it silently, so no focus
         // callbacks fire.
         case ButtonCode.Backspace:
            if( this.selected != null )
            {
               this.selected.Backspace();
               this.SetFocus( this.selected, true );
            }
            return;
      }
   }
    
   public override void HandleKeyUp( ButtonCode button )
   {
      if( this.TransitionPercent < 100.0f )
         return;

      // Back buttons act on release and call the container's own Activate.
      if( button == ButtonCode.Back || button == ButtonCode.GamepadBack )
         this.Activate();
   }

   public override void HandleChar( char character )
   {
      if( this.TransitionPercent < 100.0f )
         return;

      // Character code 127 is dropped before it reaches the selected input.
      if( character == 127 ) 
         return;
      
      if( this.selected != null )
      {
         this.selected.TypeChar( character );
         // Typing pulls focus to the text input silently.
         this.SetFocus( this.selected, true );
      }
   }

   public override void HandlePointerDown( uint button, TouchState touch )
   {
      if (this.owner != null)
          owner.HandlePointerDown(button, touch);
   }
      
   /// <summary>
   /// The owner is told about every click, even during the transition; this container handles only
   /// button 0, at the touch's start position.
   /// </summary>
   public override void HandleClick( uint button, TouchState touch )
   {
      if (this.owner != null)
          owner.HandleClick(button, touch);

      if( this.TransitionPercent < 100.0f )
         return; 

      if( button != 0 )
         return;

      this.ClickAt( touch.StartX, touch.StartY );
   }

   /// <summary>
   /// Only the currently hovered child can be clicked, and only if the click point also hits it. A
   /// text input becomes the selection and skips OnSelected; any other child reports OnSelected.
   /// Both paths toggle engaged.
   /// </summary>
   private void ClickAt( float x, float y )
   {
      if( this.hovered != null && this.hovered.HitTest( this, this.ChildX( hovered ), this.ChildY( hovered ), x, y ) )
      {
         this.focused = this.hovered;

         if( this.hovered.IsTextInput )
         {
            this.selected = this.hovered;
            this.hovered.Activate();
         }
         else
         {
            this.hovered.Activate();
            this.OnSelected( this.hovered );
         }
         this.ToggleEngaged( this.hovered );
      }
   }
   
   private void ResetHighlights()
   {
      foreach( ChildWidget child in this.children )
         child.ResetHighlight();
   }

   /// <summary>
   /// Focus and selection are first made valid, then hover is updated. Every child's Update runs
   /// before any LateUpdate, so late logic sees all children already updated.
   /// </summary>
   private void UpdateInput()
   {
      IPlayerStats stats = GameEngine.Instance.GameSurface;

      if( this.focused != null && !this.focused.IsInteractive )
         this.focused = null;
      if( this.selected != null && !this.selected.IsTextInput )
         this.selected = null;

      this.UpdateHover();

      foreach( ChildWidget child in this.children )
         child.Update( this, this.ChildX( child ), this.ChildY( child ), this.HasFocus( child ) );

      foreach( ChildWidget child in this.children )
         child.LateUpdate( this.ChildX( child ), this.ChildY( child ) );

      // Holding a stick counts ticks and steps focus once per RepeatInterval; releasing it resets
      // the counter to RepeatStart. The first step on press comes from HandleKeyDown.
      if( stats.IsButtonDown( ButtonCode.LeftStickUp ) || stats.IsButtonDown( ButtonCode.RightStickUp ) )
      {
         this.upRepeat++;
         if( this.upRepeat >= RepeatInterval )
         {
            this.upRepeat = 0;
            this.FocusPrevious();
         }
      }
      else
         this.upRepeat = RepeatStart;

      if( stats.IsButtonDown( ButtonCode.LeftStickDown ) || stats.IsButtonDown( ButtonCode.RightStickDown ) )
      {
         this.downRepeat++;
         if( this.downRepeat >= RepeatInterval )
         {
            this.downRepeat = 0;
            this.FocusNext();
         }
      }
      else
         this.downRepeat = RepeatStart;
   }

   /// <summary>
   /// Hover changes only when a child other than the current one is hit, and it moves focus with
   /// notification. The pass using the stats values indexed 0 runs first, when IsUnlocked(0), so it
   /// takes priority over the pointer pass.
   /// </summary>
   private void UpdateHover()
   {
      IPlayerStats stats = GameEngine.Instance.GameSurface;

      foreach( ChildWidget child in this.children )
         if( child != this.hovered && stats.IsUnlocked(0) &&
              child.HitTest( this, this.ChildX( child ), this.ChildY( child ), stats.GetBestTime(0), stats.GetSecondaryY(0) ) )
         {
            this.hovered = child;
            this.SetFocus( child );
            return;
         }

      foreach( ChildWidget child in this.children )
         if( child != this.hovered && child.HitTest( this, this.ChildX( child ), this.ChildY( child ), stats.PointerX, stats.PointerY ) )
         {
            this.hovered = child;
            this.SetFocus( child );
            return;
         }
   }

   /// <summary>
   /// Two passes: every visible child's base is drawn before any overlay, so overlays are never
   /// covered by later siblings.
   /// </summary>
   private void DrawChildren( ISpriteBatch batch )
   {
      foreach( ChildWidget child in this.children )
         if( child.IsVisible )
            child.Draw( this, batch, this.ChildX( child ), this.ChildY( child ), child.HighlightPercent );

      foreach( ChildWidget child in this.children )
         if( child.IsVisible )
            child.DrawOverlay( batch, this.ChildX( child ), this.ChildY( child ), child.HighlightPercent );
   }

   /// <summary>
   /// From no focus, child 0 is taken without an interactive check. Otherwise the search wraps
   /// forward to the next interactive child, stopping after a full cycle back to the current one. A
   /// focused child missing from the list is left as is. No focus callbacks fire here;
   /// HandleKeyDown reports the move through OnNavigated.
   /// </summary>
   private void FocusNext()
   {
      if( focused == null )
      {
         if( children.Count == 0 )
            return;

         focused = children[ 0 ];
         return;
      }

      int index = -1;
      for( int i = 0; i < children.Count; i++ )
         if( children[ i ] == focused )
         {
            index = i;
            break;
         }

      if( index == -1 )
         return;

      do
      {
         index++;
         if( index >= children.Count )
            index = 0;

         if( children[ index ].IsInteractive )
         {
            focused = children[ index ];
            return;
         }
      }
      while( children[ index ] != focused );
   }

   /// <summary>
   /// Mirror of FocusNext going backward; from no focus it takes the last child without an
   /// interactive check.
   /// </summary>
   private void FocusPrevious()
   {
      if( focused == null )
      {
         if( children.Count == 0 )
            return;

         focused = children[ children.Count - 1];
         return;
      }

      int index = -1;
      for( int i = 0; i < children.Count; i++ )
         if( children[ i ] == focused )
         {
            index = i;
            break;
         }

      if( index == -1 )
         return;

      do
      {
         index--;
         if( index < 0 )
            index = children.Count - 1;

         if( children[ index ].IsInteractive )
         {
            focused = children[ index ];
            return;
         }
      }
      while( children[ index ] != focused );
   }

   private void SelectFirstTextInput()
   {
      this.selected = null;
      foreach( ChildWidget child in this.children )
         if( child.IsTextInput )
         {
            selected = child;
            return;
         }
   }

   /// <summary>
   /// Largest OffsetY + Height among the children, or null when there are none; AddChild stacks new
   /// children below this value.
   /// </summary>
   private float? ChildrenBottom
   {
      get
      {
         float? bottom;
         bottom = default( float? );

         foreach( ChildWidget child in this.children )
         {
            float edge = child.OffsetY + child.Height;
            if( !bottom.HasValue )
               bottom = new float?( edge );
            else
            {
               float candidate = edge;
               float? current = bottom;
               if( candidate > current.GetValueOrDefault() && current.HasValue )
                  bottom = new float?( edge );
            }
         }
         return bottom;
      }
   }


   /// <summary>
   /// Child positions are offsets from the container's resolved anchor, recomputed on each call.
   /// </summary>
   private float ChildX( ChildWidget child )
   {
      return( this.ResolvedX + child.OffsetX );
   }

   private float ChildY( ChildWidget child )
   {
      return( this.ResolvedY + child.OffsetY );
   }

   private bool HasFocus( ChildWidget child )
   {
      return( child == this.focused );
   }

   /// <summary>
   /// Runs only when navigation actually changed focus. The new child hears about it first, then
   /// the old one is told where focus went and in which direction.
   /// </summary>
   private void OnNavigated( ChildWidget previous, bool up )
   {
      if( previous == null || previous == this.focused )
         return;

      if( this.focused != null )
         this.focused.OnFocusReceived( this, previous );
      previous.Navigate( this.focused, up );
   }

   /// <summary>
   /// Activating the engaged child again disengages it and fires OnDeselected; activating any other
   /// child engages it with no callback.
   /// </summary>
   private void ToggleEngaged( ChildWidget child )
   {
      if(this.engaged == child)
      {
         this.OnDeselected( child );
         this.engaged = null;
      }
      else
         this.engaged = child;
   }
}
