/*
 * Fills in IInputSink's hooks for a screen made of widget panels. It tracks the hovered, pressed
 * and focused widgets and sends keys and characters to the focused one. A press and release on the
 * same widget with the primary button becomes an engagement. Panels are drawn through a sprite
 * batch that is created on the first Render. Initialize runs once, on the first Show, and
 * subclasses add content through Refresh, DrawContent and the On hooks.
 */
using System;
using System.Collections.Generic;

public abstract class UiScreen : IInputSink
{
   /// <summary>
   /// Used only to turn PressScale into a per-frame highlight step.
   /// </summary>
   private const float FrameRate = 60.0f;

   /// <summary>
   /// Drawn in order of adding and searched from the end, so the last-added panel wins a hit.
   /// </summary>
   private List<IWidget> panels = new List<IWidget>();
   private SpriteBatch batch;
   private bool initialized;
   private Widget hovered;
   private Widget pressed;
   private Widget focused;

   public UiScreen()
   {
      this.batch = null;
      this.initialized = false;
      this.hovered = null;
      this.pressed = null;
      this.focused = null;
   }

   public virtual uint ClipMask { get { return 0u; } }
   public virtual Alignment ClipMode { get { return Alignment.Center; } }
   public virtual bool IsAvailable { get { return true; } }

   public virtual void Initialize() {}
   public abstract void Refresh();
   public abstract void OnActivityChanged( bool blocked );
   public virtual void OnFrameEnd() {}
   public virtual void OnRelease() {}
   protected virtual void ReleaseFocus() {}

   public abstract void DrawContent( ISpriteBatch batch );
   public virtual void DrawOverlay( ISpriteBatch batch ) {}
   public virtual void OnPostRender( ISpriteBatch batch, bool begun ) {}

   public virtual void OnEngaged( Widget widget ) {}
   public virtual void OnKeyDown( ButtonCode button ) {}
   public virtual void OnKeyUp( ButtonCode button ) {}
   public virtual void OnPointerDown( uint button, TouchState state ) {}
   public virtual void OnPointerUp( uint button, TouchState state ) {}
   public virtual void OnTouchStarted( uint button, TouchState state ) {}
   public virtual void OnTouchEnded( uint button, TouchState state ) {}

   public bool IsHovered { get { return this.hovered != null; } }

   /// <summary>
   /// A panel that is already in the list is not added twice.
   /// </summary>
   public void AddPanel( IWidget panel )
   {
      if( !this.panels.Contains( panel ) )
         this.panels.Add( panel );
   }

   /// <summary>
   /// Focus moves by clearing HasFocus on the old widget before setting it on the new one; null
   /// only clears it.
   /// </summary>
   public void SetFocus( Widget widget )
   {
      if( this.focused != null )
         this.focused.HasFocus = false;

      this.focused = widget;

      if( this.focused != null )
         this.focused.HasFocus = true;
   }

   public bool HitTest( float x, float y )
   {
      foreach( IWidget panel in this.panels )
         if( panel.HitTest( x, y ) )
            return true;

      return false;
   }

   /// <summary>
   /// Searches from the last panel back, matching the draw order, so the topmost item is found.
   /// </summary>
   private Widget FindItem( float x, float y )
   {
      for( int i = this.panels.Count - 1; i >= 0; i-- )
      {
         Widget item = this.panels[ i ].FindItem( x, y );
         if( item != null )
            return item;
      }

      return null;
   }

   /// <summary>
   /// Engaging a TextBox also focuses it. The widget is told before the screen's OnEngaged hook
   /// runs.
   /// </summary>
   private void Engage( Widget widget )
   {
      if( widget is TextBox )
         this.SetFocus( widget );

      widget.OnEngaged( this );
      this.OnEngaged( widget );
   }

   private void UpdateHighlights()
   {
      // Example: the default PressScale of 0.25 gives 100 / 0.25 / 60, about 6.67 per frame.
      float step = 100.0f / this.PressScale / FrameRate;
      foreach( IWidget panel in this.panels )
         panel.UpdateHighlights( this.hovered, this.focused, step );
   }

   /// <summary>
   /// Order: clear the widget focus, then ReleaseFocus, then OnRelease.
   /// </summary>
   public override void ClearFocus()
   {
      this.SetFocus( null );
      this.ReleaseFocus();
      this.OnRelease();
   }

   public override void Show()
   {
      if( !this.initialized )
      {
         this.Initialize();
         this.initialized = true;
      }

      // Dropping the hover and press means a press from before the screen showed cannot finish as
      // a click.
      this.hovered = null;
      this.pressed = null;
      this.Refresh();
   }

   public override void Tick()
   {
      IPlayerStats input = GameEngine.Instance.GameSurface;
      // Input is blocked until the transition reaches 100 or while a dialog is open.
      // OnActivityChanged gets the flag on every tick, not only when it changes.
      bool blocked = this.TransitionPercent < 100.0f || this.IsDialogOpen;

      if( blocked )
         this.hovered = null;
      else
         this.hovered = this.FindItem( input.PointerX, input.PointerY );

      this.UpdateHighlights();
      this.OnActivityChanged( blocked );
      this.OnFrameEnd();
   }

   /// <summary>
   /// Clears hover and press and updates highlights once with nothing hovered.
   /// </summary>
   public override void Hide()
   {
      this.hovered = null;
      this.pressed = null;
      this.UpdateHighlights();
   }

   /// <summary>
   /// Draw order: content straight to the target, panels into the screen's own batch flushed by
   /// End, then panel overlays, the screen overlay and the post-render hook.
   /// </summary>
   public override void Render( ISpriteBatch target )
   {
      this.DrawContent( target );

      if( this.batch == null )
         this.batch = new SpriteBatch( this.TypeName, 256u, false );

      this.batch.Begin( this.ClipMask, this.ClipMode );
      foreach( IWidget panel in this.panels )
         panel.Draw( this, this.batch );
      this.batch.End( target );

      foreach( IWidget panel in this.panels )
         panel.DrawOverlay( this, target );

      this.DrawOverlay( target );
      this.OnPostRender( target, this.IsBlocking );
   }

   public override bool IsOpened { get { return this.IsAvailable; } }

   public override void HandleKeyDown( ButtonCode button )
   {
      // Enter engages and Backspace edits only when the focused widget is interactive; all other
      // cases fall through to OnKeyDown.
      if( this.focused != null && this.focused.IsInteractive )
      {
         if( button == ButtonCode.Enter )
         {
            this.Engage( this.focused );
            return;
         }

         if( button == ButtonCode.Backspace )
         {
            this.focused.OnBackspace();
            return;
         }
      }

      this.OnKeyDown( button );
   }

   public override void HandleKeyUp( ButtonCode button )
   {
      this.OnKeyUp( button );
   }

   public override void HandleChar( char character )
   {
      // Control characters such as backspace are dropped here; backspace reaches the widget only
      // through the key path.
      if( this.focused != null && this.focused.IsInteractive && !char.IsControl( character ) )
         this.focused.OnChar( character );
   }

   public override void HandlePointerDown( uint button, TouchState touch )
   {
      // Cleared on every press. Only button 0, once the transition is complete, records the widget
      // under the touch's end point.
      this.pressed = null;
      if( button == 0 && this.TransitionPercent >= 100.0f )
         this.pressed = this.FindItem( touch.EndX, touch.EndY );

      this.OnPointerDown( button, touch );
   }

   public override void HandleClick( uint button, TouchState touch )
   {
      Widget released = this.pressed;
      this.pressed = null;

      // Engages only if button 0 releases after the transition is complete, on an interactive
      // pressed widget that contains the touch's start point. An engaged click does not reach
      // OnPointerUp.
      if( released != null && button == 0 && this.TransitionPercent >= 100.0f && released.IsInteractive && released.HitTest( touch.StartX, touch.StartY ) )
      {
         this.Engage( released );
         return;
      }

      this.OnPointerUp( button, touch );
   }

   /// <summary>
   /// Secondary touches skip hit testing and go straight to the subclass.
   /// </summary>
   public override void HandleTouchDown( uint button, TouchState touch )
   {
      this.OnTouchStarted( button, touch );
   }

   public override void HandleTouchUp( uint button, TouchState touch )
   {
      this.OnTouchEnded( button, touch );
   }
}
