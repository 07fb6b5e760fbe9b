// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Commands
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// A command that runs a delegate taking no parameter.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod;

        /// <summary>
        /// A command that can always run.
        /// </summary>
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        /// <summary>
        /// A command that can run while <paramref name="canExecuteMethod"/> returns true.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        public void Execute()
        {
            _executeMethod();
        }

        /// <summary>
        /// Tells whether the command can run.
        /// </summary>
        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        /// <summary>
        /// Re-evaluates CanExecute whenever the property changes.
        /// </summary>
        public DelegateCommand ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>
        /// Uses the boolean property as CanExecute, re-evaluated whenever it changes.
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        /// <inheritdoc />
        protected override void Execute(object parameter)
        {
            Execute();
        }

        /// <inheritdoc />
        protected override bool CanExecute(object parameter)
        {
            return CanExecute();
        }
    }
}
