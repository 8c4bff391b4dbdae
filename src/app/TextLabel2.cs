using System;

public abstract class TextLabel2 : ControlBase
{
   private uint value;

   public TextLabel2( float x, float y, float width, float height ) :
      base( x, y, width, height )
   {
      this.value = TextTable.DefaultId;
   }

   public uint Value { get { return this.value; } set { this.value = value; } }

   public override bool IsInteractive { get { return false; } }
}
