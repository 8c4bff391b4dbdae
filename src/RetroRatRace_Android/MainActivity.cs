/*
 * Android launcher activity. It makes the window fullscreen without a title and creates a banner
 * ad view sized from the screen height. It then requests an ad with test devices registered and
 * starts the game engine with that ad view and a DefaultScreen configuration. Pause and resume are
 * forwarded to the engine's game view only once that view exists.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Android.Gms.Ads;

namespace RetroRatRace {
  /// <summary>
  /// Because orientation and keyboard-hidden changes are declared, Android does not recreate the
  /// activity for them. SensorLandscape allows either landscape direction.
  /// </summary>
  [Activity(Label="Retro Rat Race",
    HardwareAccelerated=false,
    MainLauncher=true,
    ConfigurationChanges=
      ConfigChanges.KeyboardHidden | ConfigChanges.Orientation,
    ScreenOrientation=ScreenOrientation.SensorLandscape)]
  public class MainActivity : Activity
  {
    private AdView m_adView = null;
    
    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      Window.AddFlags(WindowManagerFlags.Fullscreen);
      // Window features must be requested before any content is added to the window.
      RequestWindowFeature(WindowFeatures.NoTitle);
      m_adView = new AdView(this);
      m_adView.AdUnitId = "YOUR_AD_UNIT_ID";
      // A width of -1 asks the ad library for full width.
      float adViewWidthPixels = -1f;
      // Dividing pixels by ydpi/160 converts the height to density-independent units, and the ad
      // takes 15 percent of that, capped at 90. For example, 1080 px at 320 dpi gives 540 × 0.15 =
      // 81.
      float adViewHeightPixels = (((float)Resources.DisplayMetrics.HeightPixels) / (Resources.DisplayMetrics.Ydpi / 160f)) * 0.15f;
      if (adViewHeightPixels > 90) {
        adViewHeightPixels = 90;
      }
      m_adView.AdSize = new AdSize((int)(adViewWidthPixels), (int)adViewHeightPixels);

      string[] testDevices = GameEngine.Instance.Settings.TestDeviceIds;
      AdRequest.Builder adRequestBuilder = new AdRequest.Builder();
      // The emulator is always registered as a test device, in addition to the ids from settings.
      adRequestBuilder.AddTestDevice(AdRequest.DeviceIdEmulator);
      foreach (string deviceId in testDevices) {
        adRequestBuilder.AddTestDevice(deviceId);
      }
      m_adView.LoadAd(adRequestBuilder.Build());
      
      GameEngine.Instance.Start(this, m_adView, ComponentHub.Instance.Navigator,
        new DefaultScreen(),
        false, null, null);
    }

    protected override void OnPause()
    {
      base.OnPause();
      // The lifecycle callbacks can arrive before the engine has created its view, so each one
      // checks for null first.
      if (GameEngine.Instance.GameView != null) {
        GameEngine.Instance.GameView.Pause();
      }
    }

    protected override void OnResume()
    {
      base.OnResume();
      if (GameEngine.Instance.GameView != null) {
        GameEngine.Instance.GameView.Resume();
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
    }
  }
}
