using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// ToolbarItem that can be hidden: false takes it out of its page's ToolbarItems, true puts it
    /// back. Set before it is added to a page, the value only takes effect from then on.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(
            nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), true, propertyChanged: OnIsVisibleChanged);

        /// <summary>
        /// The page it was shown on; a removed item has no parent but must find its way back.
        /// </summary>
        private Page _page;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page page)
            {
                _page = page;
            }
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (HideableToolbarItem)bindable;
            if (item._page == null)
            {
                return;
            }

            var items = item._page.ToolbarItems;
            if ((bool)newValue && !items.Contains(item))
            {
                items.Add(item);
            }
            else if (!(bool)newValue)
            {
                items.Remove(item);
            }
        }
    }
}
