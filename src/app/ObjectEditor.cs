/*
 * Builds an editing form for any object through reflection. Bind decides whether to refresh the
 * existing editors or to rebuild. Rebuild stacks a title and then, for each public instance
 * property that can be read and written and has an EditorAttribute, a subtitle and either an enum
 * selector or a value editor. It moves a running top offset down as it goes and ends by setting
 * the height to fit the content. Subclasses supply the controls through the Create factories and
 * Reposition.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public abstract class ObjectEditor : IWidget
{
   private float x;
   private float y;
   private float width;
   private float height;
   private float marginX;
   private float marginY;
   private uint emptyTitleId;
   private uint titleId;
   private object target;
   /// <summary>
   /// False until the first Bind, so that call always rebuilds, even for a null target.
   /// </summary>
   private bool bound;
   private List<PropertyEditor> editors = new List<PropertyEditor>();

   public ObjectEditor( float x, float y, float width, float height, float marginX, float marginY, PanelLayout2 layout, PanelLayout2.ResourceSet dialogHooks, uint emptyTitleId, uint titleFont, uint textFont )
   {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
      this.marginX = marginX;
      this.marginY = marginY;
      this.emptyTitleId = emptyTitleId;
      this.titleId = emptyTitleId;
      this.target = null;
      this.bound = false;
   }

   protected abstract CaptionLabel CreateTitle( float x, float y, float w );
   protected abstract CaptionLabel CreateSubtitle( float x, float y, float w );
   protected abstract PropertyEditor CreateValueEditor( float x, float y, float w );
   protected abstract EnumEditor CreateEnumEditor( float x, float y, float w );
   public abstract void Reposition();

   public override float ComputedX { get { return this.x; } }
   public override float ComputedY { get { return this.y; } }
   public override float Width { get { return this.width; } set { this.width = value; } }
   public override float Height { get { return this.height; } set { this.height = value; } }

   public void SetOrigin( float x, float y )
   {
      this.x = x;
      this.y = y;
   }

   /// <summary>
   /// Only value editors are checked; enum selectors are never added to the editors list.
   /// </summary>
   public bool AllValid
   {
      get
      {
         foreach( PropertyEditor editor in this.editors )
            if( !editor.IsValid )
               return false;
         return true;
      }
   }

   public void Bind( uint titleId, object target )
   {
      // Runs on every Bind, before the refresh or rebuild choice, so both paths are repositioned.
      this.Reposition();

      // A null target always gets the empty title, so two Binds with null compare equal and
      // refresh.
      if( target == null )
         titleId = this.emptyTitleId;

      // The same target by reference with the same title refreshes values in place and keeps the
      // controls.
      if( this.bound && target == this.target && titleId == this.titleId )
      {
         foreach( PropertyEditor editor in this.editors )
            editor.Refresh();
         return;
      }

      this.bound = true;
      this.target = target;
      this.titleId = titleId;
      this.Rebuild();
   }

   private void Rebuild()
   {
      this.ClearItems();
      this.editors.Clear();

      // Example: width 300 and marginX 10 give controls 280 wide, starting marginY down.
      float inner = this.width - this.marginX * 2.0f;
      float top = this.marginY;

      CaptionLabel title = this.CreateTitle( this.marginX, top, inner );
      title.Value = this.titleId;
      this.AddItem( title );
      top += title.Height;

      if( this.target != null )
         foreach( PropertyInfo property in this.target.GetType().GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
         {
            EditorAttribute attribute = (EditorAttribute) Attribute.GetCustomAttribute( property, typeof( EditorAttribute ) );
            // Properties without the attribute, or that cannot be both read and written, get no
            // row.
            if( attribute == null || !property.CanRead || !property.CanWrite )
               continue;

            top += this.marginY;
            CaptionLabel subtitle = this.CreateSubtitle( this.marginX, top, inner );
            subtitle.Value = attribute.LabelId;
            this.AddItem( subtitle );
            top += subtitle.Height;

            // An enum selector is bound without the attribute and is not put in editors, so
            // AllValid and the refresh path skip it.
            if( property.PropertyType.IsEnum )
            {
               EnumEditor selector = this.CreateEnumEditor( this.marginX, top, inner );
               selector.Bind( this.target, property );
               this.AddItem( selector );
               top += selector.Height;
            }
            else
            {
               PropertyEditor editor = this.CreateValueEditor( this.marginX, top, inner );
               editor.Bind( this.target, property, attribute );
               this.editors.Add( editor );
               this.AddItem( editor );
               top += editor.Height;
            }
         }

      // Example: marginY 8, a title 20 high and one property with a subtitle 16 high and an editor
      // 24 high give top 8, 28, 36, 52, 76, and a height of 84.
      this.height = top + this.marginY;
   }
}
