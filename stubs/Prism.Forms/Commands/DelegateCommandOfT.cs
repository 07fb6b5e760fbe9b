// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Commands
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// A command that runs a delegate taking the command parameter, e.g. the event args an
    /// EventToCommandBehavior passes on.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private Func<T, bool> _canExecuteMethod;

        /// <summary>
        /// A command that can always run.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        /// <summary>
        /// A command that can run while <paramref name="canExecuteMethod"/> returns true.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        /// <summary>
        /// Runs the command with the parameter.
        /// </summary>
        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        /// <summary>
        /// Tells whether the command can run with the parameter.
        /// </summary>
        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        /// <summary>
        /// Re-evaluates CanExecute whenever the property changes.
        /// </summary>
        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>
        /// Uses the boolean property as CanExecute, re-evaluated whenever it changes.
        /// </summary>
        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            var canExecute = canExecuteExpression.Compile();
            _canExecuteMethod = _ => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        /// <inheritdoc />
        protected override void Execute(object parameter)
        {
            Execute((T)parameter);
        }

        /// <inheritdoc />
        protected override bool CanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }
    }
}
