/*
 * Keeps an ordered list of Widget children for a panel whose position and size come from a
 * subclass, and sets each child's Panel link when it is added or cleared. List order is stacking
 * order: Draw paints the panel and then the visible children first to last. FindItem searches from
 * the end, so the topmost interactive child wins. UpdateHighlights raises the highlight of the
 * hovered and focused children and fades all the others.
 */
using System;
using System.Collections.Generic;

public abstract class IWidget
{
   private List<Widget> items = new List<Widget>();

   public abstract float ComputedX { get; }
   public abstract float ComputedY { get; }
   public abstract float Width { get; set; }
   public abstract float Height { get; set; }

   protected abstract void DrawPanel( UiScreen parentPanelForm, SpriteBatch batcher, float xpos, float ypos, float width, float height );

   public uint ChildCount { get { return (uint) this.items.Count; } }

   public void AddItem( Widget item )
   {
      // Adding a widget that is already present does nothing, so each widget appears at most once
      // and IndexOf finds a single position.
      if( this.items.Contains( item ) )
         return;

      this.items.Add( item );
      item.SetPanel( this );
   }

   public void ClearItems()
   {
      // Children lose their Panel before the list is emptied, so their ScreenX and ScreenY fall
      // back to their own X and Y.
      foreach( Widget item in this.items )
         item.SetPanel( null );
      this.items.Clear();
   }

   public Widget GetItem( uint index )
   {
      if( index >= this.items.Count )
         return null;

      return this.items[ (int) index ];
   }

   internal int IndexOf( Widget item )
   {
      return this.items.IndexOf( item );
   }

   public bool HitTest( float x, float y )
   {
      // Both edges count as inside: with ComputedX 10 and Width 20, any x from 10 to 30 inclusive
      // passes.
      return x >= this.ComputedX && x <= this.ComputedX + this.Width && y >= this.ComputedY && y <= this.ComputedY + this.Height;
   }

   public Widget FindItem( float x, float y )
   {
      for( int i = this.items.Count - 1; i >= 0; i-- )
         if( this.items[ i ].IsInteractive && this.items[ i ].HitTest( x, y ) )
            return this.items[ i ];

      return null;
   }

   internal void Draw( UiScreen screen, SpriteBatch batch )
   {
      this.DrawPanel( screen, batch, this.ComputedX, this.ComputedY, this.Width, this.Height );

      foreach( Widget item in this.items )
         if( item.IsVisible )
            item.DrawWidget( screen, batch );
   }

   internal void DrawOverlay( UiScreen screen, ISpriteBatch batch )
   {
      foreach( Widget item in this.items )
         if( item.IsVisible )
            item.DrawWidgetOverlay( screen, batch );
   }

   internal void UpdateHighlights( Widget hovered, Widget focused, float step )
   {
      foreach( Widget item in this.items )
         if( item == hovered || item == focused )
            item.AdjustHighlight( step );
         else
            item.AdjustHighlight( -step );
   }
}
