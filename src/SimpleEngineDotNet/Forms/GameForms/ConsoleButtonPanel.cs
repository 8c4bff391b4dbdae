/*
 * Center-docked panel holding a single square button whose sprite is scaled to the control's
 * height and faded with its screen's transition. The panel draws nothing itself; the button is
 * added as an item and renders its own sprite frame.
 */
namespace SimpleEngineDotNet.Forms.GameForms
{
  public class ConsoleButtonPanel : DockedRegion
  {
    private ConsoleButtonControl _ConsoleButtonControl;

    public ConsoleButtonPanel(float size, uint toolTipStringResourceIdentifier, uint spriteFrame)
      : base(DockedRegion.DockSide.Center, size) {
      _ConsoleButtonControl = new ConsoleButtonControl(size,
        toolTipStringResourceIdentifier, spriteFrame);
      AddItem(_ConsoleButtonControl);
    }

    public ConsoleButtonControl ConsoleButton {
      get {
        return _ConsoleButtonControl;
      }
    }

    /// <summary>
    /// Left empty, so only the contained button renders.
    /// </summary>
    protected override void DrawPanel(UiScreen parentPanelForm, SpriteBatch batcher,
      float xpos, float ypos, float width, float height) {
    }

    public class ConsoleButtonControl : ControlBase
    {
      private uint _SpriteFrame;
      public ConsoleButtonControl(float size, uint toolTipStringResourceIdentifier, uint spriteFrame)
        : base(0, 0, size, size, toolTipStringResourceIdentifier) {
        _SpriteFrame = spriteFrame;
      }

      public override void Draw(UiScreen parentPanelForm, SpriteBatch batcher, float controlAbsoluteX,
        float controlAbsoluteY, float pointerOverHighlightPercentage) {
        float scale = GameEngine.Instance.GameInterface.GetSpriteHeight(parentPanelForm.ClipMask, _SpriteFrame);
        // A zero sprite height is replaced by 1 so the division below stays defined.
        if (scale == 0) {
          scale = 1f;
        }
        // Scales the sprite to fill the control's height; for example, Height 64 and a sprite
        // height of 32 give 2.
        scale = Height / scale;
        // The color intensity follows the screen's transition fraction, so the button fades along
        // with it.
        Rgba color = new Rgba(parentPanelForm.TransitionFraction * 1f);
        // Drawn at the control's center.
        batcher.WriteSprite(_SpriteFrame, controlAbsoluteX + Width / 2f,
          controlAbsoluteY + Height / 2f, 0, scale, color);
      }
    }
  }
}
