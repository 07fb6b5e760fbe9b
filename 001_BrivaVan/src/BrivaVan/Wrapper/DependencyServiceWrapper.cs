/*
 * Routes type lookups through the Xamarin.Forms DependencyService behind an injectable interface.
 */
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Wrapper
{
    public class DependencyServiceWrapper : IDependencyServiceWrapper
    {
        public T Get<T>() where T : class
        {
            return DependencyService.Get<T>();
        }
    }
}
