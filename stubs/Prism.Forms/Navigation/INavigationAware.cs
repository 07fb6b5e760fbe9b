// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    /// <summary>
    /// Both navigation callbacks.
    /// </summary>
    public interface INavigationAware : INavigatedAware, INavigatingAware
    {
    }
}
