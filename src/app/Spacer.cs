/*
 * Zero-size widget that draws nothing and that FindItem skips; between radio controls it splits
 * them into separate groups.
 */
using System;

public class Spacer : Widget
{
   public Spacer() :
      base( 0.0f, 0.0f, 0.0f, 0.0f )
   {
   }

   public override bool IsInteractive { get { return false; } }

   internal override void DrawWidget( UiScreen screen, SpriteBatch batch ) {}

   internal override void DrawWidgetOverlay( UiScreen screen, ISpriteBatch batch ) {}
}
