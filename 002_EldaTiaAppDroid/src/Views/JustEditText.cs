/*
 * Edit text that reports the Back key to an optional callback before the input method handles it,
 * so a screen can react when Back is pressed while this field has the keyboard.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EldaTia.App.Droid.Src.Views
{
    public class JustEditText : EditText
    {
        public JustEditText(Context context) : base(context)
        {
        }

        public JustEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public JustEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public JustEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        protected JustEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Action OnBackKeyboardPressed;

        public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackKeyboardPressed?.Invoke();
            }

            // Returning false lets the key go on to the input method and normal Back handling;
            // pre-IME events arrive for both press and release, so the callback can fire twice per
            // press.
            return false;
        }
    }
}
