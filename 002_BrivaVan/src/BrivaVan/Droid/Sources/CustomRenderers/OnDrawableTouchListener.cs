using Android.Views;
using Android.Widget;
using Java.Lang;
using BrivaVan.CustomControls;

namespace BrivaVan.Droid.Sources.CustomRenderers
{
    /// <summary>
    /// Clears an EditText when a touch is released over its end-side compound drawable.
    /// </summary>
    public class OnDrawableTouchListener : Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v is EditText && e.Action == MotionEventActions.Up)
            {

                EditText et = (EditText)v;
                // Index 2 is the right drawable; the renderer sets it relatively, which matches
                // only in left-to-right layouts.
                if (et.GetCompoundDrawables()[2] != null)
                {
                    // GetX is relative to the field itself, so it is compared against the field's
                    // own width regardless of where the parent sits on screen.
                    if (e.GetX() >= et.Width - et.GetCompoundDrawables()[2].Bounds.Width())
                    {
                        et.Text = string.Empty;


                        return true;
                    }
                        
                }

            }

            // Unhandled touches fall through so normal focus and cursor placement still work.
            return false;
        }
    }
}
