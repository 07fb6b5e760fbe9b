// Stand-in for DLToolkit.Forms.Controls.FlowListView (FlowListView).
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// A list view; Init is called once at start-up.
    /// </summary>
    public class FlowListView : ListView
    {
        /// <summary>
        /// Nothing to set up here.
        /// </summary>
        public static void Init()
        {
        }
    }
}
