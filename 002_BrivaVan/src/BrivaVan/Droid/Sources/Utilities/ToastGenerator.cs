/*
 * Shows stacked, self-dismissing popup messages at the bottom of the current activity, at most two
 * at a time. Each toast is recorded in a static dictionary keyed by its slot, 0 or 1. Before a new
 * toast is shown, dismissed popups are pruned, a slot is chosen (replacing the older toast when
 * both are taken) and every recorded toast's alpha is recomputed from its DisplayOrder. The slot
 * number times a measured toast height lifts the popup above the other one. The popup is dismissed
 * after the given delay, and touching any toast dismisses and forgets all of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using NLog;
using BrivaVan.Interfaces;
using View = Android.Views.View;

namespace BrivaVan.Droid.Sources.Utilities
{
    public class ToastGenerator : IToastGenerator
    {
        /// <summary>
        /// Each step of DisplayOrder multiplies alpha by 0.6, so order 0 is fully opaque and order
        /// 1 is 0.6.
        /// </summary>
        private const double OPACITY_DECREASE_LEVEL =  0.6;
        /// <summary>
        /// Number of slots, and so of toasts shown together. A toast with DisplayOrder VIEW_MAXSIZE
        /// - 1 is the one picked for replacement.
        /// </summary>
        private const int VIEW_MAXSIZE = 2;

        /// <summary>
        /// Fraction of the screen height used as the base offset from the bottom.
        /// </summary>
        const double HEIGHT_LEVEL = 0.2;

        /// <summary>
        /// Static, so every ToastGenerator instance and every OnTouchListener share one slot map.
        /// </summary>
        private static Dictionary<int, ToastObject> keyView = new Dictionary<int, ToastObject>();

        /// <summary>
        /// The caller gets control back at the await. Any exception in the body, before or after
        /// the delay, is caught and logged rather than rethrown.
        /// </summary>
        public async void ShowToast(string message, int duration)
        {
            try
            {
                
                View popupView = ((LayoutInflater)MainActivity.CurrentActivity.
                    GetSystemService("layout_inflater")).Inflate(Resource.Layout.toastmessage, null);


                SetupFontFamily(popupView, message);

                int width = ViewGroup.LayoutParams.MatchParent;
                int height = ViewGroup.LayoutParams.WrapContent;

                int popupViewHeight = 0;

                PopupWindow popupWindow = new PopupWindow(popupView, width, height, false);


                // The constructor copies the height measured for an earlier toast (130 px before
                // any layout has run) into popupViewHeight. This toast's own height is recorded
                // only when its layout runs, and it is used by the next toast.
                popupView.ViewTreeObserver.AddOnGlobalLayoutListener(new GlobalLayoutListener(popupView, ref popupViewHeight));


                // Order matters here. Pruning first frees slots of toasts that timed out or were
                // touched, so the slot search sees only visible ones. Opacity is recomputed after
                // the new toast has shifted the others' DisplayOrder.
                RemovePopupWindowThatAreNotShowing();
                int toastCounter = GetCurrentAddedIndexInDictionary(popupWindow);
                SetOpacityForEachPopupWindow();


                popupWindow.InputMethodMode = InputMethod.Needed;

                var proportionalHeight = Convert.ToInt32(GetProportionalHeight());
                // Example: a 2000 px screen gives 400; in slot 1 with a 130 px height, the popup
                // sits 530 px above the bottom edge.
                popupWindow.ShowAtLocation(popupView, GravityFlags.Bottom, 0, proportionalHeight + (toastCounter * popupViewHeight));
                popupView.SetOnTouchListener(new OnTouchListener(popupWindow, ref keyView, toastCounter));
                

                await Task.Delay(duration);

                // Only the window is closed. Its entry stays in keyView until a later ShowToast
                // prunes it or a touch clears the map.
                popupWindow.Dismiss();

            }
            catch (Exception ex)
            {
                var log = LogManager.GetCurrentClassLogger();
                log.Trace("Excpetion occured, ShowToast -" + ex.Message);
                log.Debug("Exception occured, ShowToast -" + ex.Message);

            }
            
        }

        private double GetProportionalHeight()
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            ((Activity)MainActivity.CurrentActivity).WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            // Example: 1999 px * 0.2 = 399.8, which the caller's Convert.ToInt32 rounds to 400.
            return displayMetrics.HeightPixels * HEIGHT_LEVEL;
        }

        private void SetupFontFamily(View popupView, string message)
        {
            // The toastmessage layout must contain text_displayMessage; the text is set at a fixed
            // 18 dip, centred.
            TextView textView = (TextView)popupView.FindViewById(Resource.Id.text_displayMessage);
            textView.SetText(message, TextView.BufferType.Normal);
            textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 18);
            textView.Gravity = GravityFlags.Center;
        }

        private void SetOpacityForEachPopupWindow() 
        {
            foreach (int index in keyView.Keys)
            {
                ToastObject toastObject;
                keyView.TryGetValue(index, out toastObject);

                if (toastObject != null)
                {
                    var contentView = toastObject.PopupWindow.ContentView;

                    // Alpha becomes 0.6 raised to DisplayOrder; for example, order 2 would give
                    // 0.36.
                    double displayOrder = 1.0;

                    for(int i = 0; i < toastObject.DisplayOrder; i++)
                    {
                        displayOrder *= OPACITY_DECREASE_LEVEL;
                    }
                    contentView.Alpha = (float)displayOrder;
                }
            }
        }

        private void RemovePopupWindowThatAreNotShowing()
        {
            // Keys are copied to an array first, because removing entries while enumerating a
            // Dictionary's Keys throws.
            int[] index = new int[keyView.Count];
            keyView.Keys.CopyTo(index, 0);
            foreach (int i in index)
            {
                ToastObject toastObject;
                if (keyView.TryGetValue(i, out toastObject))
                {
                    if (!toastObject.PopupWindow.IsShowing)
                    {
                        keyView.Remove(i);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the slot for the new toast. An empty map gives slot 0. Otherwise the first free
        /// slot below VIEW_MAXSIZE is used. If every slot is taken, the slot whose toast has
        /// DisplayOrder 1 (the older one) is overwritten; if no toast has that order, slot 0 is
        /// overwritten.
        /// </summary>
        private int GetCurrentAddedIndexInDictionary(PopupWindow window)
        {
            int indexToUpdateOpacityOrder = 0;
            ToastObject currentToastObject = new ToastObject(window);

            if (keyView.Count < 1)
            {
                UpdateToastObject(0, currentToastObject);
                return 0;
            }

            for (int i = 0; i < VIEW_MAXSIZE; i++)
            {
                ToastObject toastObject;
                if (!keyView.TryGetValue(i, out toastObject))
                {
                    UpdateToastObject(i, currentToastObject);
                    return i;
                }
                else
                {
                    if (toastObject.DisplayOrder == VIEW_MAXSIZE - 1)
                    {
                        indexToUpdateOpacityOrder = toastObject.Index;
                    }
                }
            }

            UpdateToastObject(indexToUpdateOpacityOrder, currentToastObject, true);
            return indexToUpdateOpacityOrder;
        }

        /// <summary>
        /// A new toast always starts at DisplayOrder 0, fully opaque. The old entry is removed
        /// before Add because Add throws on an existing key. Without overwrite, callers pass only
        /// free slots.
        /// </summary>
        private void UpdateToastObject(int index, ToastObject toastObject, bool overwritePreviousToast = false)
        {
            toastObject.Index = index;
            toastObject.DisplayOrder = 0;

            ToastObject previousToastObject;
            if (overwritePreviousToast && keyView.TryGetValue(index, out previousToastObject))
            {
                previousToastObject.PopupWindow.Dismiss();
                keyView.Remove(index);
            }

            keyView.Add(index, toastObject);
            UpdateToastOpacityOrderByMix(index);
        }

        /// <summary>
        /// After a toast is placed at firstIndex, pushes the other recorded toasts one step older.
        /// Example: with slot 0 showing, placing a toast in slot 1 raises slot 0's order from 0 to
        /// 1, so slot 0 fades to 0.6 and becomes the next one replaced.
        /// </summary>
        private void UpdateToastOpacityOrderByMix(int firstIndex)
        {
            UpdateOpacityOrderByDescending(firstIndex);

            int[] index = new int[keyView.Count];
            Array.Sort(index);
            keyView.Keys.CopyTo(index, 0);

            // The loop walks positions of the copied key array from the end down to just past
            // firstIndex. It raises the entries stored at those positions.
            for (int i = index.Length - 1; firstIndex < i; i--)
            {
                ToastObject toastObject;
                if (keyView.TryGetValue(index[i], out toastObject))
                {
                    toastObject.DisplayOrder += 1;
                }
            }

        }

        private void UpdateOpacityOrderByDescending(int firstIndex)
        {
            // Raises DisplayOrder for each existing slot below firstIndex. For firstIndex 0
            // nothing changes.
            for (int i = firstIndex - 1; 0 <= i; i--)
            {
                ToastObject toastObject;
                if (keyView.TryGetValue(i, out toastObject))
                {
                    toastObject.DisplayOrder += 1;
                }

            }
        }

    }

    /// <summary>
    /// Index is the toast's slot key. DisplayOrder is 0 for the newest toast and grows as newer
    /// ones arrive, which lowers its alpha.
    /// </summary>
    public class ToastObject
    {
        public ToastObject(PopupWindow popupWindow)
        {
            PopupWindow = popupWindow;
        }
        public PopupWindow PopupWindow { get; set; }
        public int DisplayOrder { get; set; }
        public int Index{ get; set; }
    }


    public class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Static, so it is shared by all toasts. It holds 130 until the first layout pass, and
        /// then the height last measured for any toast.
        /// </summary>
        private static int _popupViewHeight = 130;
        private readonly View _popupView;

        public GlobalLayoutListener(View popupView, ref int popupViewHeight)
        {
            _popupView = popupView;
            popupViewHeight = _popupViewHeight;
        }

        public void OnGlobalLayout()
        {
            // Runs on each layout pass of the popup view and stores its height for the next
            // toast's offset.
            _popupViewHeight = _popupView.Height;
        }
    }
    public class OnTouchListener : Java.Lang.Object, View.IOnTouchListener 
    {
        private readonly PopupWindow _popupWindow;
        private readonly int _toastCounter;
        /// <summary>
        /// The same Dictionary instance as keyView, so changes made here are seen by
        /// ToastGenerator.
        /// </summary>
        private readonly Dictionary<int, ToastObject> _keyMessage;

        public OnTouchListener(PopupWindow popupWindow, ref Dictionary<int, ToastObject> keyWindow, int index)
        {
            _popupWindow = popupWindow;
            _keyMessage = keyWindow;
            _toastCounter = index;
        }

        /// <summary>
        /// Any touch event, not just a tap, dismisses every toast and consumes the event.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            RemoveListOfToastMessages();
            return true;
        }

        private void RemoveListOfToastMessages()
        {
            int[] index = new int[_keyMessage.Count];
            _keyMessage.Keys.CopyTo(index, 0);
            foreach (int i in index)
            {
                ToastObject toastObject;
                if (_keyMessage.TryGetValue(i, out toastObject))
                {
                    if (toastObject.PopupWindow.IsShowing)
                    {
                        toastObject.PopupWindow.Dismiss();
                    }
                    // Entries are removed even if already dismissed. The map ends empty, so the
                    // next toast starts again at slot 0.
                    _keyMessage.Remove(i);
                }
            }
        }
    }
}
