/*
 * Places a widget against the left or right edge of the game's bounds, with its top on the bounds'
 * top edge. It has a fixed width, and its height either follows the bounds' full height or is a
 * fixed value. ComputedX, ComputedY and Height read the current bounds each time, so the widget
 * follows any change in the bounds.
 */
using System;

public abstract class AnchoredPosition : IWidget
{
   public enum AnchorSide
   {
      /// <summary>
      /// Normal shares the value 0 with Left, so it places the widget on the left edge.
      /// </summary>
      Left = 0,
      Right = 1,
      Normal = 0,
   }

   public enum Justification
   {
      Default = 0,
   }

   private AnchoredPosition.AnchorSide anchor;
   private float width;
   private float height;

   public AnchoredPosition( AnchoredPosition.AnchorSide side, float width ) :
      this( side, width, DockedRegion.Auto, AnchoredPosition.Justification.Default )
   {
   }

   public AnchoredPosition( AnchoredPosition.AnchorSide side, float width, float height, AnchoredPosition.Justification justify )
   {
      this.anchor = side;
      this.width = width;
      this.height = height;
   }

   public AnchoredPosition.AnchorSide Anchor { get { return this.anchor; } }

   public override float ComputedX
   {
      get
      {
         IBounds area = GameEngine.Instance.Game.Bounds;
         // Example: bounds whose right edge is at 800 and a width of 200 put the widget at x 600.
         if( this.anchor == AnchoredPosition.AnchorSide.Right )
            return area.Right - this.Width;
         return area.Left;
      }
   }

   public override float ComputedY
   {
      get { return GameEngine.Instance.Game.Bounds.Top; }
   }

   public override float Width
   {
      get { return this.width; }
      set { this.width = value; }
   }

   public override float Height
   {
      get
      {
         // With DockedRegion.Auto as its height the widget fills the bounds' height.
         if( this.height == DockedRegion.Auto )
            return GameEngine.Instance.Game.Bounds.Height;
         return this.height;
      }
      set { this.height = value; }
   }
}
