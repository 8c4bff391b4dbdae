/*
 * Radio-style tab that owns a list of child controls and shows them only while it is selected. As
 * with RadioButton, selection is exclusive within an unbroken run of adjacent RadioGroup siblings
 * in the panel. SetSelected keeps each child's IsVisible equal to the group's state. This class
 * does not add children to the panel; it only drives their visibility.
 */
using System;
using System.Collections.Generic;

public abstract class RadioGroup : ControlBase
{
   private List<ControlBase> children = new List<ControlBase>();
   private bool isSelected;

   public RadioGroup( float x, float y, float width, float height ) :
      base( x, y, width, height )
   {
      this.isSelected = false;
   }

   public abstract void DrawGroup( UiScreen screen, SpriteBatch batch, float x, float y, float highlight, float width, float height, bool selected );

   public virtual void DrawGroupOverlay( UiScreen screen, ISpriteBatch sprites, float x, float y, float highlight, float width, float height, bool selected ) {}

   public sealed override void Draw( UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage )
   {
      this.DrawGroup( parentPanelForm, batcher, controlAbsoluteX, controlAbsoluteY, pointerOverHighlightPercentage, this.Width, this.Height, this.isSelected );
   }

   public sealed override void DrawOverlay( UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage )
   {
      this.DrawGroupOverlay( parentPanelForm, batcher, controlAbsoluteX, controlAbsoluteY, pointerOverHighlightPercentage, this.Width, this.Height, this.isSelected );
   }

   public void AddChild( ControlBase child )
   {
      if( this.children.Contains( child ) )
         return;

      this.children.Add( child );
      // A child added later takes the group's current state, so children of an unselected group
      // start hidden.
      child.IsVisible = this.isSelected;
   }

   public RadioButton FindSelected()
   {
      // Only RadioButton children count; the first selected one in the order they were added is
      // returned, or null if none is selected.
      foreach( ControlBase child in this.children )
         if( child is RadioButton && ( (RadioButton) child ).IsSelected )
            return (RadioButton) child;

      return null;
   }

   public RadioGroup SelectedSibling
   {
      get
      {
         // A group with no panel has no siblings, so it answers for itself alone.
         if( this.Panel == null )
            return this.isSelected ? this : null;

         int index = this.Panel.IndexOf( this );
         int first = index;
         // Backs up to the first RadioGroup of the unbroken run that holds this one. For example,
         // with items [Label, G1, G2, G3] and this being G3, first becomes 1; the scan then checks
         // G1 to G3 and returns the selected one, or null.
         while( first > 0 && this.Panel.GetItem( (uint) ( first - 1 ) ) is RadioGroup )
            first--;

         for( int i = first; i < this.Panel.ChildCount && this.Panel.GetItem( (uint) i ) is RadioGroup; i++ )
            if( ( (RadioGroup) this.Panel.GetItem( (uint) i ) ).isSelected )
               return (RadioGroup) this.Panel.GetItem( (uint) i );

         return null;
      }
   }

   public void Select()
   {
      if( this.Panel != null )
      {
         int index = this.Panel.IndexOf( this );
         for( int i = index - 1; i >= 0 && this.Panel.GetItem( (uint) i ) is RadioGroup; i-- )
            ( (RadioGroup) this.Panel.GetItem( (uint) i ) ).SetSelected( false );
         for( int i = index + 1; i < this.Panel.ChildCount && this.Panel.GetItem( (uint) i ) is RadioGroup; i++ )
            ( (RadioGroup) this.Panel.GetItem( (uint) i ) ).SetSelected( false );
      }

      this.SetSelected( true );
   }

   private void SetSelected( bool selected )
   {
      this.isSelected = selected;
      foreach( ControlBase child in this.children )
         child.IsVisible = selected;
   }

   internal override void OnEngaged( UiScreen screen )
   {
      this.Select();
   }
}
