// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Commands
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows.Input;

    /// <summary>
    /// The <see cref="ICommand"/> plumbing shared by the delegate commands.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Captures the synchronization context, on which <see cref="CanExecuteChanged"/> is raised.
        /// </summary>
        protected DelegateCommandBase()
        {
            _synchronizationContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Raised when the result of CanExecute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/>, on the context the command was made on.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            {
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        /// <summary>
        /// Runs the command with the parameter.
        /// </summary>
        protected abstract void Execute(object parameter);

        /// <summary>
        /// Tells whether the command can run with the parameter.
        /// </summary>
        protected abstract bool CanExecute(object parameter);

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> whenever the owner of the property in
        /// <c>() => Owner.Property</c> (usually the view model) reports it changed.
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            if (member.Expression == null)
            {
                return;
            }

            var owner = Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
            if (owner is INotifyPropertyChanged notifier)
            {
                var name = member.Member.Name;
                notifier.PropertyChanged += (sender, args) =>
                {
                    if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name)
                    {
                        RaiseCanExecuteChanged();
                    }
                };
            }
        }
    }
}
