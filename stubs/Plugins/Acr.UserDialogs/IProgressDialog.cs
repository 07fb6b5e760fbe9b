// Stand-in for Acr.UserDialogs (IProgressDialog).
using System;

namespace Acr.UserDialogs
{
    /// <summary>
    /// A loading indicator on screen; disposing it hides it.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
        void Hide();
    }
}
