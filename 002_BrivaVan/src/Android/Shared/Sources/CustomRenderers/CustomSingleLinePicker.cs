/*
 * Renders SingleLinePicker elements as single-line native pickers with the element's asset font,
 * tinted underline, padding and a width capped 30 units under the parent StackLayout. When the
 * element has a non-empty page name, tapping the control opens a single-choice AlertDialog built
 * from Element.Items. Taps update Element.SelectedIndex at once; Ok copies the chosen item into
 * the control text, while Cancel restores the index captured when the dialog opened. The element
 * is kept in a field so the click handler can read that starting index.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Shared.Sources.CustomRenderers
{
    public class CustomSingleLinePicker : PickerRenderer
    {
        /// <summary>
        /// Element from the latest attach; Control_Click reads its SelectedIndex to remember the
        /// selection in force when the dialog opens.
        /// </summary>
        SingleLinePicker singleLinePicker;
        public CustomSingleLinePicker(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                singleLinePicker = (SingleLinePicker)e.NewElement;

                // As in the other pickers, only the part before the first '#' names the font
                // asset.
                var font_name = singleLinePicker.GetFontName().Split('#')[0];
                var typeface = Typeface.CreateFromAsset(Context.Assets, font_name);
                Control.Typeface = typeface;

                // The cast throws unless the parent is a StackLayout. Its width is read at attach
                // time if it has been measured, otherwise when its size changes.
                StackLayout stacklayout = (StackLayout)singleLinePicker.Parent;
                var color = Xamarin.Forms.Color.FromHex(singleLinePicker.GetUnderlineColor()).ToAndroid();
                Control.Background.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                if (stacklayout.Width > 0)
                {
                    // E.g. a parent 300 wide caps the control at 270; the double width is
                    // truncated by the cast.
                    Control.SetMaxWidth((int)stacklayout.Width - 30);
                }
                else
                {
                    // The handler stays subscribed and re-applies the cap on each later size
                    // change with a positive width; the null-conditional call covers a renderer
                    // whose control is gone.
                    stacklayout.SizeChanged += (s, args) =>
                    {
                        if (stacklayout.Width > 0)
                        {
                            Control?.SetMaxWidth((int)stacklayout.Width - 30);
                        }
                    };
                }
                Control.SetSingleLine(true);
                Control.SetPadding(20, 20, 20, 20);

                // Only elements with a page name get this extra click handler.
                if (!string.IsNullOrEmpty(singleLinePicker.GetPageName()))
                {
                    Control.Click += Control_Click;
                }
            }
        }

        void Control_Click(object sender, EventArgs e)
        {
            // Saved for Cancel; 0 when no element has been attached yet.
            var selectedIndex = (this.singleLinePicker != null ? this.singleLinePicker.SelectedIndex : 0);
            
            if (Control != null)
            {
                var builder = new AlertDialog.Builder(Control?.Context);
                builder.SetNegativeButton("Cancel", delegate (object s, DialogClickEventArgs cancelArgs)
                    {
                        // A negative saved index means nothing was selected before, so Cancel
                        // clears text and selection; otherwise it puts back the earlier item even
                        // if taps in the list changed the index.
                        if (selectedIndex < 0)
                        {
                            Control.Text = string.Empty;
                            Element.SelectedIndex = -1;
                        }
                        else
                        {
                            Control.Text = Element.Items[selectedIndex];
                            Element.SelectedIndex = selectedIndex;
                        }
                        Control?.ClearFocus();
                        builder.Dispose();
                        return;
                     });

                // Items are copied into an array because the dialog builder takes a string array.
                var items = new string[Element.Items.Count];
                Element.Items.CopyTo(items, 0);
                // The dialog opens with the current selection checked, and every tap writes its
                // index to the element before Ok or Cancel.
                builder.SetSingleChoiceItems(items, Element.SelectedIndex, delegate (object s, DialogClickEventArgs itemTap)
                {
                    Element.SelectedIndex = itemTap.Which;
                });

                builder.SetPositiveButton("Ok", delegate (object s, DialogClickEventArgs confirmArgs)
                {
                    if (Element != null)
                    {
                        try
                        {
                            // With an empty list nothing is written; a SelectedIndex of -1 (Ok
                            // with no selection) makes the indexer throw, and the exception is
                            // only logged at Trace and Debug.
                            if (Element.Items.Count > 0)
                            {
                                Control.Text = Element.Items[Element.SelectedIndex];
                            }
                        }
                        catch (Exception ex)
                        {
                            var logger = NLog.LogManager.GetCurrentClassLogger();
                            logger.Trace("Element contain exception: " + ex.Message);
                            logger.Debug("Element contain exception: " + ex.Message);
                        }
                        Control?.ClearFocus();
                    }
                    // The builder is disposed from whichever button closes the dialog.
                    builder.Dispose();
                    return;
                });

                var alert = builder.Create();
                alert.Show();
            }
        }

        /// <summary>
        /// Casts the sender to a picker and stores the tapped index as its SelectedIndex.
        /// </summary>
        void OnTapElement(Object sender, DialogClickEventArgs args)
        {
            ((Picker)((SingleLinePicker)sender)).SelectedIndex = args.Which;
        }


    }
}
