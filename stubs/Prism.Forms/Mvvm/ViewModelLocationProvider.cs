// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Mvvm
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Finds and builds the view model of a view: a registered mapping first, else the naming
    /// convention <c>X.Views.YPage</c> to <c>X.ViewModels.YPageViewModel</c>.
    /// </summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _typeFactories = new Dictionary<string, Type>();

        private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        /// <summary>
        /// Sets how a view model is built; the application builds it from its container.
        /// </summary>
        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        /// <summary>
        /// Maps a view (by its full type name) to its view model type.
        /// </summary>
        public static void Register(string viewTypeName, Type viewModelType)
        {
            _typeFactories[viewTypeName] = viewModelType;
        }

        /// <summary>
        /// Builds the view model of the view, if one is found, and hands it to <paramref name="setDataContextCallback"/>.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
            {
                return;
            }

            setDataContextCallback(view, _defaultViewModelFactory(view, viewModelType));
        }

        private static Type GetViewModelType(Type viewType)
        {
            if (_typeFactories.TryGetValue(viewType.ToString(), out var registered))
            {
                return registered;
            }

            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.GetTypeInfo().Assembly.GetType(viewName + suffix);
        }
    }
}
