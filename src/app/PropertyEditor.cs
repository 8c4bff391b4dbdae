/*
 * Binds a text box to one property of an object through reflection. It shows the value as
 * invariant-culture text and writes edited text back through Convert.ChangeType. The target is set
 * to null around each SetText it makes itself, so the OnTextChanged that SetText raises does not
 * write the displayed value straight back.
 */
using System;
using System.Globalization;
using System.Reflection;

public abstract class PropertyEditor : TextBox
{
   private object target;
   private PropertyInfo property;
   private bool isValid;

   public PropertyEditor( float x, float y, float width, float height ) :
      base( x, y, width, height )
   {
      this.target = null;
      this.property = null;
      this.isValid = true;
   }

   public bool IsValid { get { return this.isValid; } }

   internal void Bind( object target, PropertyInfo property, EditorAttribute attribute )
   {
      this.target = null;
      this.property = property;
      this.AllowedCharacters = attribute.Format.Length > 0 ? attribute.Format : this.CharacterSet;
      // An attribute MaxLength of 0 means no limit was given, so 50 is used.
      this.MaxLength = attribute.MaxLength > 0 ? attribute.MaxLength : 50u;
      this.SetText( Convert.ToString( property.GetValue( target, null ), CultureInfo.InvariantCulture ) );
      this.target = target;
      this.isValid = true;
   }

   internal void Refresh()
   {
      // Nothing is refreshed while the user is editing or while the text fails to convert, so an
      // invalid entry stays on screen instead of being overwritten.
      if( this.HasFocus || this.target == null || !this.isValid )
         return;

      object current = this.target;
      this.target = null;
      this.SetText( Convert.ToString( this.property.GetValue( current, null ), CultureInfo.InvariantCulture ) );
      this.target = current;
   }

   protected override void OnTextChanged()
   {
      // Also when the inspector has been rebuilt for another target and this editor is no longer in it (but still has the focus).
      if( this.target == null || this.Panel == null )
         return;

      try
      {
         object value = Convert.ChangeType( this.Text, this.property.PropertyType, CultureInfo.InvariantCulture );
         this.property.SetValue( this.target, value, null );
         this.isValid = true;
      }
      catch( Exception )
      {
         // A failed conversion leaves the property unchanged; for example "abc" for an int
         // property sets IsValid false until text that converts arrives.
         this.isValid = false;
      }
   }
}
