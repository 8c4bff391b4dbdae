using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Views;
using Android.Views.InputMethods;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;

namespace SimpleEngineDotNet._EngineInternal.Display.Platform_OpenGLES
{
    /// <summary>
    /// GL view that also acts as its own key listener and feeds keyboard input to the screen
    /// manager.
    /// </summary>
    class CustomGameView_Android : OpenTK.Platform.Android.AndroidGameView, View.IOnKeyListener
    {
        Android.Text.InputTypes m_inputType = 0;
        bool m_isTextEditor = false;

        // here to fix bug where both key up and key down events get sent from soft keyboard..
        KeyUpTracker m_keyUpTrackerWorkaround = new KeyUpTracker();

        public CustomGameView_Android(Context context) : base(context)
		{
		}

		public CustomGameView_Android(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		protected override void CreateFrameBuffer()
		{
            Logger.Instance.LogWarning("Trying default graphics mode.");

            try
			{
				base.CreateFrameBuffer();
			    Logger.Instance.LogWarning("Succeeded.");
				return;
			}
			catch (Exception ex)
			{
				Logger.Instance.LogWarning("CreateFrameBuffer failed with default graphics mode.");
				Logger.Instance.LogWarning("    Error: " + ex.Message);
			}
			
			Logger.Instance.LogWarning("Trying minimal graphics mode.");

            // Fallback when the default mode throws. This second attempt is not caught, so its
            // exception reaches the caller.
            GraphicsMode = new AndroidGraphicsMode(new ColorFormat(0, 0, 0, 0), 0, 0, 0, 0, false);

            base.CreateFrameBuffer();
			Logger.Instance.LogWarning("Succeeded.");
		}

        public void InitialiseKeyboard()
        {
            SetOnKeyListener(this);
        }

        public void ResetKeyboard(Activity androidActivity)
        {
            // OnCheckIsTextEditor then reports false.
            m_isTextEditor = false;
            FocusableInTouchMode = true;
            RequestFocus();
            var inputMethodManager = (InputMethodManager)androidActivity.GetSystemService(Context.InputMethodService);
            // GetSystemService can return null; in that case the keyboard is simply not hidden.
            if (inputMethodManager != null)
            {
                inputMethodManager.HideSoftInputFromWindow(WindowToken, (HideSoftInputFlags)0);
            }
        }

        public void ToggleKeyboard(Activity androidActivity, bool enteringEmailAddress)
        {
            m_isTextEditor = true;
            androidActivity.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustPan); // pan the window so the focused view stays visible when the soft keyboard comes up.

            FocusableInTouchMode = true;
            RequestFocus();

            Android.Text.InputTypes inputType;
            if (enteringEmailAddress == true)
            {
                inputType = Android.Text.InputTypes.TextVariationEmailAddress;
            }
            else
            {
                inputType = Android.Text.InputTypes.Null; 
            }

            var inputMethodManager = (InputMethodManager)androidActivity.GetSystemService(Context.InputMethodService);
            if (inputMethodManager != null)
            {
                // RestartInput makes the input method ask OnCreateInputConnection again, which
                // picks up the new m_inputType. It is only called when the type changed.
                if (inputType != m_inputType)
                {
                    m_inputType = inputType;
                    inputMethodManager.RestartInput(this);
                }
                inputMethodManager.ToggleSoftInput(ShowFlags.Forced, 0); // wish this means show keyboard only if not show, but that is not how it works
            }
        }

        public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
        {
            IInputConnection inputConnection = base.OnCreateInputConnection(outAttrs);

            // Replaces whatever input type the base set with the one chosen in ToggleKeyboard.
            outAttrs.InputType = m_inputType;
            outAttrs.ImeOptions = Android.Views.InputMethods.ImeFlags.NoFullscreen; // keeps the soft keyboard from taking over the whole screen.

            return inputConnection;
        }

        public override bool OnCheckIsTextEditor()
        {
            return m_isTextEditor;
        }

        // IOnKeyListener
        public bool OnKey (View v, Keycode keyCode, KeyEvent e)
        {
            // Returning false leaves volume keys to the system.
            if (keyCode == Keycode.VolumeDown || keyCode == Keycode.VolumeUp)
            {
                return false;
            }
 
            // A key down is only recorded; the key's action is sent on its key up.
            if (e.Action == KeyEventActions.Down)
            {
                m_keyUpTrackerWorkaround.AddKeyDownTracker(keyCode);
                return true;
            }
            else if (e.Action == KeyEventActions.Up)
            {
                // An up with no recorded down is swallowed, so a duplicate up sends nothing.
                if (m_keyUpTrackerWorkaround.ContainsKeyDownTracker(keyCode) == false)
                {
                    // since Android is throwing in a 2nd key up for some reason
                    return true;
                }
                m_keyUpTrackerWorkaround.RemoverKeyDownTracker(keyCode);

                // Back is sent as a button up, while the other keys below are sent as button down.
                if (keyCode == Keycode.Back)
                {
                    GameEngine.Instance.ScreenManager.OnButtonUp(ButtonCode.Back);
                }
                else if (e.UnicodeChar == '\n')
                {
                    GameEngine.Instance.ScreenManager.OnButtonDown(ButtonCode.Enter);
                }
                else if (e.UnicodeChar != 0)
                {
                    GameEngine.Instance.ScreenManager.WriteChar((char)e.UnicodeChar);
                }
                else
                {
                    // backspace and return got converted by android to DPadLeft and DPadRight, does not know how to convert this afaict
                    if (e.KeyCode == Keycode.Del) // backspace
                    {
                        GameEngine.Instance.ScreenManager.OnButtonDown(ButtonCode.Delete);
                    }
                    else if (e.KeyCode == Keycode.Enter) // .. return key
                    {
                        GameEngine.Instance.ScreenManager.OnButtonDown(ButtonCode.Enter);
                    }
                }

                return true;
            }
            else if (e.Action == KeyEventActions.Multiple)
            {
                // on SGS this gets non-empty string, but repeat count is 0. on HTC repeat count > 0 but string is empty, handling both..

                if (e.KeyCode == Keycode.Unknown) // character string version
                {
                    if (e.Characters != null)
                    {
                        string str = e.Characters;
                        for(int i = 0; i < str.Length; ++i)
                        {
                            char c = str[i];
                            if (c != 0)
                            {
                                GameEngine.Instance.ScreenManager.WriteChar(c);
                            }
                        }
                    }
                }
                else
                {
                    // Writes the char RepeatCount times. A count of 0 writes nothing.
                    for(int i = 0; i < e.RepeatCount; ++i)
                    {
                        if (e.UnicodeChar != 0)
                        {
                            GameEngine.Instance.ScreenManager.WriteChar((char)e.UnicodeChar);
                        }
                        else
                        {
                            // backspace and return got converted by android to DPadLeft and DPadRight, does not know how to convert this afaict
                            if (e.KeyCode == Keycode.Del) // backspace
                            {
                                GameEngine.Instance.ScreenManager.OnButtonDown(ButtonCode.Delete);
                            }
                        }
                    }
                }

                return true;
            }

            // Every other action is also consumed.
            return true;
        }
    }
}
