using System;
using System.Collections;
using System.Linq;
using BrivaVan.Interfaces;
using BrivaVan.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(ScrollToPositionService))]
namespace BrivaVan.Services
{
    /// <summary>
    /// Scrolls the list of the page on screen to a row; rows are the list's items, counted over
    /// all its groups.
    /// </summary>
    public class ScrollToPositionService : IScrollToPosition
    {
        /// <summary>
        /// The row at index comes to the top, moved up as far as needed for the totalItems rows
        /// from it to fit in the list.
        /// </summary>
        public void ScrollToPosition(int index, int totalItems)
        {
            var listView = FindListView(CurrentPage());
            if (listView?.ItemsSource == null)
            {
                return;
            }

            var rows = listView.IsGroupingEnabled
                ? listView.ItemsSource.Cast<IEnumerable>().SelectMany(group => group.Cast<object>().Select(item => (item, group: (object)group))).ToList()
                : listView.ItemsSource.Cast<object>().Select(item => (item, group: (object)null)).ToList();
            if (rows.Count == 0)
            {
                return;
            }

            var row = rows[Math.Max(0, Math.Min(index, rows.Count - totalItems))];
            listView.ScrollTo(row.item, row.group, Xamarin.Forms.ScrollToPosition.Start, true);
        }

        /// <summary>
        /// The top modal page, else the main page, down to the page its navigation shows.
        /// </summary>
        private static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        }

        private static ListView FindListView(Element element)
        {
            if (element == null || element is ListView)
            {
                return element as ListView;
            }
            return ((IElementController)element).LogicalChildren.Select(FindListView).FirstOrDefault(listView => listView != null);
        }
    }
}
