/*
 * Subclasses ListView without adding members, so it behaves exactly like a plain ListView.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomScrollListView : ListView
    {
        public CustomScrollListView()
        {
        }
    }
}
