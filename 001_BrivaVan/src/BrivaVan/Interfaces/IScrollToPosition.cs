/*
 * Scrolls to an index, given the total item count.
 */
namespace BrivaVan.Interfaces
{
    public interface IScrollToPosition
    {
        void ScrollToPosition(int index, int totalItems);
    }
}
