/*
 * Styles the Android app bar of a Xamarin.Forms navigation page with fonts taken from its
 * CustomNavigationPage element. OnElementChanged stores two asset font paths. Each layout pass
 * then runs SetIcon, which gives each visible action item the first font. SetIcon also sets the
 * _toDraw flag when overflow titles lack the trailing marker or the action-item count has changed.
 * SetSecondaryToolBarItems then rebuilds each overflow title as a span string mixing both fonts
 * and clears the flag. A size change re-arms the flag so the next layout redraws the overflow
 * titles.
 */
using System;
using System.Linq;
using Prism;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Support.V7.View.Menu;
using Android.Text;
using NLog;
using Prism.Ioc;
using BrivaVan.Droid.Sources.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AppCompatNavigationPageRenderer = Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer;
using Color = Android.Graphics.Color;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace BrivaVan.Droid.Sources.CustomRenderers
{
    public class CustomNavigationPageRenderer : AppCompatNavigationPageRenderer
    {
        public CustomNavigationPageRenderer(global::Android.Content.Context context) : base(context)
        {
        }
        
        private string _fontName;
        private string _fontFamilyName;
        /// <summary>
        /// Set when overflow titles need restyling; SetSecondaryToolBarItems does nothing while it
        /// is false and clears it after a pass that succeeds.
        /// </summary>
        private bool _toDraw;
        /// <summary>
        /// Child count of the toolbar's ActionMenuView at the last layout; a different count makes
        /// SetIcon request a redraw.
        /// </summary>
        private int _totalToolBarItems;
        /// <summary>
        /// Failed styling tries since the last success; it is static, so every instance of this
        /// renderer shares one count.
        /// </summary>
        private static int _attempt;
        
        private const int MAX_ATTEMPT = 3;
        /// <summary>
        /// Appended to each styled overflow title and drawn transparent; its presence on the first
        /// overflow title tells SetIcon the menu is already styled.
        /// </summary>
        private const string UPDATED_TEXT = "&";
        
        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            
            // Only the first attach of an element reads the fonts; when an old element is
            // replaced, the fonts already stored are kept.
            if (Element == null || e.OldElement != null)
            {
                return;
            }

            if (e.NewElement is CustomControls.CustomNavigationPage customNavigationPage)
            {
                // Keeps the text before the first '#', so "Body.ttf#Body" becomes "Body.ttf", the
                // asset path later passed to Typeface.CreateFromAsset.
                _fontName = customNavigationPage.GetFontName().Split('#')[0];
                _fontFamilyName = customNavigationPage.GetTitleFontName().Split('#')[0];
            }
        }
        
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            SetIcon();
            SetSecondaryToolBarItems();
        }
        
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            SetSecondaryToolBarItems();
            // Set after the call above, so that call only redraws if a redraw was already pending,
            // and the next OnLayout restyles the titles at the new size.
            _toDraw = true;
        }
        
        private void SetSecondaryToolBarItems()
        {
            if (!_toDraw)
            {
                return;
            }
            
            try
            {
                // NonActionItems are the menu items listed in the overflow rather than shown as
                // toolbar buttons. Any exception in this block, such as an asset path that does
                // not resolve, goes to the catch and counts as a failed attempt.
                var toolbar = ((RootView.FindViewById<Toolbar>(Resource.Id.action_bar)).Menu as MenuBuilder);
                for (int toolbarMenuIndex = 0; toolbarMenuIndex < toolbar.NonActionItems.Count; toolbarMenuIndex++)
                {
                    var item = toolbar.NonActionItems[toolbarMenuIndex] as MenuItemImpl;
                    Typeface typeface = Typeface.CreateFromAsset(Context.Assets, _fontName);
                    Typeface typeface2 = Typeface.CreateFromAsset(Context.Assets, _fontFamilyName);
                    if (!string.IsNullOrEmpty(item.Title))
                    {
                        string text = item.Title;

                        // Removes an earlier trailing marker, so repeated passes give
                        // one marker, not "Title&&".
                        if (text.EndsWith(UPDATED_TEXT, StringComparison.Ordinal))
                        {
                            text = text.Substring(0, text.Length - UPDATED_TEXT.Length);
                        }
                        
                        text += UPDATED_TEXT;

                        SpannableStringBuilder SS = new SpannableStringBuilder(text);
                        var fontSpan = new CustomTypeFaceSpan(_fontName, typeface, Color.Black);
                        var spanForColour1 = new CustomTypeFaceSpan(_fontName, typeface, Color.Transparent);
                        var spanForColour2 = new CustomTypeFaceSpan(_fontName, typeface, Color.Transparent);
                        var fontSpan2 = new CustomTypeFaceSpan(_fontFamilyName, typeface2, Color.Black);
                        // The marker was just appended, so its last index is text.Length - 1; the
                        // span offsets below are clamped to it.
                        var indexOfBreakingPoint = text.LastIndexOf(UPDATED_TEXT, StringComparison.Ordinal);
                        
                        // The fixed offsets stop at the marker, so a title shorter than six
                        // characters gets shorter or empty spans. For "Status" plus the marker,
                        // the spans cover 0-1 black, 2-5 transparent, 6-6 second font, then the
                        // marker transparent.
                        SS.SetSpan(fontSpan, 0, 1, SpanTypes.InclusiveInclusive);
                        SS.SetSpan(spanForColour1, Math.Min(2, indexOfBreakingPoint), Math.Min(5, indexOfBreakingPoint), SpanTypes.InclusiveInclusive);
                        SS.SetSpan(fontSpan2, Math.Min(6, indexOfBreakingPoint), indexOfBreakingPoint, SpanTypes.InclusiveInclusive);
                        SS.SetSpan(spanForColour2, indexOfBreakingPoint, SS.Length(), SpanTypes.InclusiveInclusive);
                        
                        item.SetTitle(SS);
                    }
                }

                // Reached only when all overflow items were processed; resets the shared failure
                // count and stops later layouts from restyling until the flag is set again.
                _attempt = 0;
                _toDraw = false;
            }
            catch (Exception e)
            {
                _attempt++;
                var logger = LogManager.GetCurrentClassLogger();
                logger.Trace("Excpetion occured, font not found -" + e.Message);
                logger.Debug("Exception occured, font not found -" + e.Message);
                // Retries at once with the same inputs. Starting from 0, the first two failures
                // raise the count to 1 and 2 with a retry each, and the third stops at 3; since
                // the count resets only on success, a later pass starting at 3 or more makes one
                // try only.
                if (_attempt < MAX_ATTEMPT)
                {
                    SetSecondaryToolBarItems();
                }
            }
        }

        private void SetIcon()
        {
            var toolbar = (RootView.FindViewById<Toolbar>(Resource.Id.action_bar));
            
            // The first overflow item stands for all of them: if its title does not end with the
            // marker, the overflow is restyled on this layout.
            if (toolbar.Menu is MenuBuilder menu)
            {
                // Check if there is a menu item to set
                if(menu.NonActionItems.Count > 0)
                    // Check if the title has already been updated
                    if (!menu.NonActionItems[0].Title.EndsWith(UPDATED_TEXT, StringComparison.Ordinal))
                        // Trigger the setting of secondary toolbar items
                        _toDraw = true;
            }

            for (int toolbarIndex = 0; toolbarIndex < toolbar.ChildCount; toolbarIndex++)
            {
                var view = toolbar.GetChildAt(toolbarIndex);
                // Exact type comparison, so subclasses of ActionMenuView or ActionMenuItemView are
                // not matched.
                if (typeof(ActionMenuView) == view.GetType())
                {
                    var v = view as ActionMenuView;
                    if (_totalToolBarItems != v.ChildCount)
                    {
                        _toDraw = true;
                        _totalToolBarItems = v.ChildCount;
                    }
                    
                    for (int viewIndex = 0; viewIndex < v.ChildCount; viewIndex++)
                    {
                        var v1 = v.GetChildAt(viewIndex);
                        if (typeof(ActionMenuItemView) == v1.GetType())
                        {
                            SetupPrimaryToolBarItems(v1 as ActionMenuItemView);
                        }
                    }
                }
            }
        }

        private void SetupPrimaryToolBarItems(ActionMenuItemView actionItem)
        {
            try
            {
                // A font that fails to load is only logged; the item keeps its current typeface,
                // and the next layout tries again.
                Typeface typeface = Typeface.CreateFromAsset(Context.Assets, _fontName);
                actionItem.SetTypeface(typeface, TypefaceStyle.Normal);
            }
            catch (Exception e)
            {
                var logger = LogManager.GetCurrentClassLogger();
                logger.Trace("Excpetion occured, font not found -" + e.Message);
                logger.Debug("Exception occured, font not found -" + e.Message);
            }
        }
    }
}
