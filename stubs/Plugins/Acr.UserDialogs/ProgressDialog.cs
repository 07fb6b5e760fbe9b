// Stand-in for Acr.UserDialogs (the default loading indicator).
namespace Acr.UserDialogs
{
    /// <summary>
    /// A loading indicator of <see cref="UserDialogsImpl"/>: its title and whether it shows.
    /// </summary>
    public class ProgressDialog : IProgressDialog
    {
        private readonly UserDialogsImpl _owner;

        internal ProgressDialog(string title, UserDialogsImpl owner)
        {
            Title = title;
            _owner = owner;
            IsShowing = true;
        }

        public string Title { get; }

        public bool IsShowing { get; private set; }

        public void Hide()
        {
            IsShowing = false;
            _owner.Hidden(this);
        }

        public void Dispose() => Hide();
    }
}
