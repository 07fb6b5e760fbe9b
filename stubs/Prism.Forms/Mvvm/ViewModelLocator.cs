// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Mvvm
{
    using Xamarin.Forms;

    /// <summary>
    /// The attached property that gives a view its view model.
    /// </summary>
    public static class ViewModelLocator
    {
        /// <summary>
        /// When set to true, the view's view model is built and made its binding context.
        /// Pages reached by navigation get true unless they set it themselves.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        /// <summary>
        /// Gets the value of the attached property (null when never set).
        /// </summary>
        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        /// <summary>
        /// Sets the value of the attached property.
        /// </summary>
        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true)
            {
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
            }
        }
    }
}
