// Stand-in for CarouselView.FormsPlugin (CarouselViewControl).
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// Shows one item of ItemsSource at a time, the one at Position, through the item template
    /// (a DataTemplateSelector chooses per item); a new Position shows its item and raises
    /// PositionSelected, as the control does when the user or the code moves to another page.
    /// </summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged());

        public static readonly BindableProperty IsSwipeEnabledProperty =
            BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselViewControl), true);

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public bool IsSwipeEnabled
        {
            get => (bool)GetValue(IsSwipeEnabledProperty);
            set => SetValue(IsSwipeEnabledProperty, value);
        }

        private void OnPositionChanged()
        {
            ShowPosition();
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs());
        }

        /// <summary>The item at Position, made by its template, with the item as its binding context.</summary>
        private void ShowPosition()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            var template = ItemTemplate is DataTemplateSelector selector && item != null ? selector.SelectTemplate(item, this) : ItemTemplate;
            if (item == null || template == null)
            {
                Content = null;
                return;
            }
            var view = (View)template.CreateContent();
            view.BindingContext = item;
            Content = view;
        }
    }
}
