/*
 * Shows a text id that callers change through Value, starting at TextTable.DefaultId, and never
 * takes input.
 */
using System;

public abstract class CaptionLabel : ControlBase
{
   private uint value;

   public CaptionLabel( float x, float y, float width, float height ) :
      base( x, y, width, height )
   {
      this.value = TextTable.DefaultId;
   }

   public uint Value { get { return this.value; } set { this.value = value; } }

   public override bool IsInteractive { get { return false; } }
}
