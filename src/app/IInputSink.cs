/*
 * Turns GameScreen's callbacks into a smaller set of hooks and seals the overrides, so subclasses
 * implement Show, Tick, Hide, Render and the Handle methods. While a dialog Binding is open, it is
 * updated after Tick and drawn over Render. Keys and primary touches go to the dialog in place of
 * the screen, and typed characters are dropped. Secondary touches that start while a dialog is
 * open are kept in a per-pointer bit mask, so their release never reaches the screen.
 */
using System;

public abstract class IInputSink : GameScreen
{
   private Binding dialog;
   /// <summary>
   /// One bit per pointer id: pointer 2 is bit value 4.
   /// </summary>
   private uint dialogTouches;

   public IInputSink()
   {
      this.dialog = null;
   }

   public virtual void ClearFocus() {}
   public abstract void Show();
   public abstract void Tick();
   public abstract void Hide();
   public virtual void Unload() {}
   public abstract void Render( ISpriteBatch batch );
   public abstract bool IsOpened { get; }
   public virtual void HandleKeyDown( ButtonCode button ) {}
   public virtual void HandleKeyUp( ButtonCode button ) {}
   public virtual void HandleChar( char character ) {}
   public virtual void HandlePointerDown( uint button, TouchState touch ) {}
   public virtual void HandleClick( uint button, TouchState touch ) {}
   public virtual void HandleTouchDown( uint button, TouchState touch ) {}
   public virtual void HandleTouchUp( uint button, TouchState touch ) {}

   public virtual void OnDialogResult( Binding dialog ) {}
   public virtual void OnDialogCancelled( Binding dialog ) {}

   /// <summary>
   /// UiScreen divides its highlight step by this, so a larger value makes highlights change more
   /// slowly.
   /// </summary>
   public virtual float PressScale { get { return 0.25f; } }

   public IInputSink BackgroundScreen { get { return this.PreviousScreen as IInputSink; } }
   /// <summary>
   /// Shown only while active and partly through the transition.
   /// </summary>
   public bool IsShown { get { return this.IsActive && this.TransitionPercent > 0.0f; } }
   public bool IsLeaving { get { return !this.IsActive; } }
   public bool IsDialogOpen { get { return this.dialog != null; } }

   internal void OpenDialog( Binding dialog )
   {
      this.dialog = dialog;
   }

   /// <summary>
   /// A close from a dialog that is no longer the current one is ignored, so it cannot drop a newer
   /// dialog.
   /// </summary>
   internal void CloseDialog( Binding dialog )
   {
      if( this.dialog == dialog )
         this.dialog = null;
   }

   /// <summary>
   /// Any dialog left from an earlier visit is dropped before the screen shows again.
   /// </summary>
   public sealed override void OnEnter()
   {
      this.dialog = null;
      this.Show();
   }

   /// <summary>
   /// The screen ticks first, then the dialog.
   /// </summary>
   public sealed override void OnUpdate()
   {
      this.Tick();
      if( this.dialog != null )
         this.dialog.Update();
   }

   /// <summary>
   /// GameScreen's focus callback goes to Hide, and the pause callback goes to ClearFocus.
   /// </summary>
   public sealed override void OnFocus()
   {
      this.Hide();
   }

   public sealed override void OnPause()
   {
      this.ClearFocus();
   }

   public sealed override void OnDraw( ISpriteBatch batch )
   {
      this.Render( batch );
      if( this.dialog != null )
         this.dialog.Draw( batch );
   }

   public sealed override bool IsBlocking { get { return this.IsOpened; } }

   public sealed override void OnButtonDown( ButtonCode button )
   {
      if( this.dialog != null )
         this.dialog.HandleKeyDown( button );
      else
         this.HandleKeyDown( button );
   }

   public sealed override void OnButtonUp( ButtonCode button )
   {
      if( this.dialog != null )
         this.dialog.HandleKeyUp( button );
      else
         this.HandleKeyUp( button );
   }

   /// <summary>
   /// Typed characters are dropped while a dialog is open, not passed to it.
   /// </summary>
   public sealed override void WriteChar( char character )
   {
      if( this.dialog == null )
         this.HandleChar( character );
   }

   /// <summary>
   /// Primary touches become press and release on the dialog, or pointer-down and click on the
   /// screen.
   /// </summary>
   public sealed override void OnPrimaryTouchDown( uint pointer, TouchState touch )
   {
      if( this.dialog != null )
         this.dialog.HandlePress( touch );
      else
         this.HandlePointerDown( pointer, touch );
   }

   public sealed override void OnPrimaryTouchUp( uint pointer, TouchState touch )
   {
      if( this.dialog != null )
         this.dialog.HandleRelease( touch );
      else
         this.HandleClick( pointer, touch );
   }

   public sealed override void OnSecondaryTouchDown( uint pointer, TouchState touch )
   {
      // Example: pointer 2 going down over a dialog sets bit 4, so its later release is kept from
      // the screen.
      if( this.dialog == null )
         this.HandleTouchDown( pointer, touch );
      else
         this.dialogTouches |= 1u << (int) pointer;
   }

   // A touch that went down on a dialog ends there too, even when the dialog closed on its primary release.
   public sealed override void OnSecondaryTouchUp( uint pointer, TouchState touch )
   {
      uint bit = 1u << (int) pointer;
      if( this.dialog == null && ( this.dialogTouches & bit ) == 0 )
         this.HandleTouchUp( pointer, touch );
      // The bit is cleared whether or not the release was passed on, so the pointer's next touch
      // starts unmarked.
      this.dialogTouches &= ~bit;
   }
}
