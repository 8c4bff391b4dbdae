/*
 * Editable text held in a StringBuilder and filtered by an allowed-character set and a maximum
 * length. Typed characters, backspace and SetText all apply those limits and then call
 * OnTextChanged for subclasses. The defaults are a length limit of 10 and a character set loaded
 * from StringTable.
 */
using System;
using System.Text;

public abstract class TextBox : ControlBase
{
   private StringBuilder text;
   private string allowedCharacters;
   private uint maxLength;

   public TextBox( float x, float y, float width, float height ) :
      this( x, y, width, height, TextTable.DefaultId )
   {
   }

   public TextBox( float x, float y, float width, float height, uint labelId ) :
      base( x, y, width, height, labelId )
   {
      this.text = new StringBuilder();
      this.allowedCharacters = StringTable.Get( 3035 );
      this.maxLength = 10u;
   }

   public string CharacterSet
   {
      get
      {
         StringBuilder set = new StringBuilder();
         // Printable ASCII from space (32) to tilde (126), which is 95 characters.
         for( int c = 32; c < 127; c++ )
            set.Append( (char) c );
         return set.ToString();
      }
   }

   public string AllowedCharacters
   {
      get { return this.allowedCharacters; }
      set { this.allowedCharacters = value; }
   }

   public uint MaxLength
   {
      get { return this.maxLength; }
      set
      {
         this.maxLength = value;
         // Lowering the limit truncates the existing text without calling OnTextChanged.
         if( this.text.Length > this.maxLength )
            this.text.Length = (int) this.maxLength;
      }
   }

   public string Text
   {
      get { return this.text.ToString(); }
      set { this.SetText( value ); }
   }

   public void SetText( string value )
   {
      this.text.Length = 0;
      // Disallowed characters are dropped and the rest are kept up to the limit; with a limit of 3
      // and digits only, "1a2b34" becomes "123". OnTextChanged runs even if the text ends up the
      // same.
      foreach( char c in value )
         if( this.allowedCharacters.IndexOf( c ) >= 0 && this.text.Length < this.maxLength )
            this.text.Append( c );
      this.OnTextChanged();
   }

   public StringBuilder GetTextBuilder()
   {
      // Returns the live buffer; edits made through it skip the filters and OnTextChanged.
      return this.text;
   }

   public bool IsBlinkOn
   {
      // On for the first 500 ms of each second, which gives a cursor that blinks once per second.
      get { return GameEngine.Instance.ElapsedMilliseconds % 1000L < 500L; }
   }

   protected virtual void OnTextChanged() {}

   internal override void OnChar( char character )
   {
      if( this.text.Length >= this.maxLength )
         return;

      if( this.allowedCharacters.IndexOf( character ) < 0 )
         return;

      this.text.Append( character );
      this.OnTextChanged();
   }

   internal override void OnBackspace()
   {
      if( this.text.Length == 0 )
         return;

      this.text.Length = this.text.Length - 1;
      this.OnTextChanged();
   }
}
