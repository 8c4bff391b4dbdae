/*
 * Radio button whose selection is exclusive among an unbroken run of adjacent RadioButton siblings
 * in the same panel. The sealed base Draw and DrawOverlay pass on to overloads that also take
 * size, enabled and selected state, which subclasses implement. Engaging the control selects it.
 */
using System;

public abstract class RadioButton : ControlBase
{
   private bool isSelected;

   public RadioButton( float x, float y, float width, float height, uint labelId ) :
      base( x, y, width, height, labelId )
   {
      this.isSelected = false;
   }

   public bool IsSelected { get { return this.isSelected; } }

   public abstract void Draw( UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected );

   public virtual void DrawOverlay( UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage, float controlWidth, float controlHeight, bool controlEnabled, bool controlIsSelected ) {}

   public sealed override void Draw( UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage )
   {
      this.Draw( parentPanelForm, batcher, controlAbsoluteX, controlAbsoluteY, pointerOverHighlightPercentage, this.Width, this.Height, this.IsEnabled, this.isSelected );
   }

   public sealed override void DrawOverlay( UiScreen parentPanelForm, ISpriteBatch batcher, float controlAbsoluteX, float controlAbsoluteY, float pointerOverHighlightPercentage )
   {
      this.DrawOverlay( parentPanelForm, batcher, controlAbsoluteX, controlAbsoluteY, pointerOverHighlightPercentage, this.Width, this.Height, this.IsEnabled, this.isSelected );
   }

   public void Select()
   {
      // Without a panel no siblings are cleared; the button only becomes selected.
      if( this.Panel != null )
      {
         int index = this.Panel.IndexOf( this );
         // Each loop walks outward from this button and stops at the first sibling that isn't a
         // RadioButton, so any other widget splits a panel into separate groups. For example, with
         // items [A, B, Spacer, C], selecting B clears A but not C.
         for( int i = index - 1; i >= 0 && this.Panel.GetItem( (uint) i ) is RadioButton; i-- )
            ( (RadioButton) this.Panel.GetItem( (uint) i ) ).isSelected = false;
         for( int i = index + 1; i < this.Panel.ChildCount && this.Panel.GetItem( (uint) i ) is RadioButton; i++ )
            ( (RadioButton) this.Panel.GetItem( (uint) i ) ).isSelected = false;
      }

      this.isSelected = true;
   }

   internal override void OnEngaged( UiScreen screen )
   {
      this.Select();
   }
}
