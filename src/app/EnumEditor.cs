/*
 * A control bound by reflection to an enum property of some object. It shows the property's value
 * as text and, when engaged, steps it to the next declared value, wrapping around. Until Bind runs
 * it shows nothing and changes nothing.
 */
using System;
using System.Reflection;
using System.Text;

public abstract class EnumEditor : ControlBase
{
   private object target;
   private PropertyInfo property;
   private StringBuilder displayText;

   public EnumEditor( float x, float y, float width, float height ) :
      base( x, y, width, height )
   {
      this.target = null;
      this.property = null;
      this.displayText = new StringBuilder();
   }

   internal void Bind( object target, PropertyInfo property )
   {
      this.target = target;
      this.property = property;
   }

   private object CurrentValue
   {
      get
      {
         if( this.target == null )
            return null;
         return this.property.GetValue( this.target, null );
      }
   }

   public bool IsMatch
   {
      get
      {
         object value = this.CurrentValue;
         // False when unbound or when the value is a number with no named member.
         return value != null && Enum.IsDefined( this.property.PropertyType, value );
      }
   }

   public StringBuilder DisplayText
   {
      get
      {
         // One builder is reused, so its text changes on the next read.
         this.displayText.Length = 0;
         object value = this.CurrentValue;
         if( value != null )
            this.displayText.Append( value.ToString() );
         return this.displayText;
      }
   }

   internal override void OnEngaged( UiScreen screen )
   {
      object value = this.CurrentValue;
      if( value == null )
         return;

      Array values = Enum.GetValues( this.property.PropertyType );
      // For example, with values A, B, C: B steps to C, and C steps to (2+1)%3=0, which is A. A
      // value not found gives -1, which steps to the first value.
      int index = Array.IndexOf( values, value );
      this.property.SetValue( this.target, values.GetValue( ( index + 1 ) % values.Length ), null );
   }
}
