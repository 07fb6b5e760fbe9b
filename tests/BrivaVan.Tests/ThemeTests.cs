/*
 * Starts an app host in a temp folder of its own for each test instance and works with its
 * container and resources. The first test changes the main colour in the stored config, rebuilds
 * the resource dictionary and checks styles, a converter, a text resource, and that the converters
 * in the resources match those in the BrivaVan.Converter namespace. The second builds one cell
 * from the search results page's item template and rebinds it to each kind of work summary to read
 * what its labels show.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models.SearchForWork;
using BrivaVan.Views;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// The theme and the converters, on a started App with a data folder of its own.
    /// </summary>
    public class ThemeTests
    {
        /// <summary>
        /// Runs once per test instance, so each test has its own host and folder.
        /// </summary>
        private readonly IContainerProvider _container = DeviceHost.Start("App", Path.Combine(Path.GetTempPath(), "brivavan-theme-" + Guid.NewGuid().ToString("N"))).App.Container;

        [Fact]
        public void The_theme_is_built_from_the_configs_colours_with_every_converter()
        {
            var properties = _container.Resolve<IApplicationProperties>();
            var configuration = _container.Resolve<IConfigurationManager>();
            string config = (string)properties.GetValueForKey("BrivaVanConfig");
            // Replaces every occurrence of the current main colour string in the stored JSON.
            configuration.SetBrivaVanConfig(config.Replace(configuration.Config.ThemeColours.Main, "#123456"));
            properties.SaveProperty("IsThemeChanged", true);

            _container.Resolve<IResourceDictionaryCreator>().SetResourceDictionary();

            ResourceDictionary theme = Application.Current.Resources;
            Assert.Equal(Color.FromHex("#123456"), ((Style)theme["LoginButtonStyle"]).Setters.Single(s => s.Property == VisualElement.BackgroundColorProperty).Value);
            // The tap converter turns true into the main colour.
            Assert.Equal(Color.FromHex("#123456"), ((IValueConverter)theme["TapColorConverter"]).Convert(true, typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal("The company code is not known.", theme["ErrorCode_404"]);
            var converters = typeof(App).Assembly.GetTypes().Where(t => t.Namespace == "BrivaVan.Converter" && typeof(IValueConverter).IsAssignableFrom(t));
            // Distinct types sorted by name, so any converter class missing from the resources, or
            // any extra one, fails the test.
            Assert.Equal(converters.OrderBy(t => t.Name), theme.Values.OfType<IValueConverter>().Select(c => c.GetType()).Distinct().OrderBy(t => t.Name));
        }

        [Fact]
        public void Search_for_work_results_show_date_headers_apart_from_the_work_that_can_be_requested()
        {
            // A single cell is created from the template and rebound for each item.
            var cell = (ViewCell)((ListView)new SearchForWorkResultsPage().Content).ItemTemplate.CreateContent();
            var start = new DateTime(2026, 3, 5, 9, 0, 0);
            (string text, double size, TextDecorations decorations, bool enabled, bool details, string time) Show(WorkSummary item)
            {
                cell.BindingContext = item;
                Label[] labels = ((StackLayout)cell.View).Children.Cast<Label>().ToArray();
                // Details count as shown only when the second and fourth labels are both visible.
                return (labels[0].Text, labels[0].FontSize, labels[0].TextDecorations, cell.IsEnabled, labels[1].IsVisible && labels[3].IsVisible, labels[3].Text);
            }

            // A header shows its start date in long form and ignores Description.
            var header = Show(new WorkSummary { Type = SummaryType.DateHeader, StartTime = start, Description = "ignored" });
            var shift = Show(new WorkSummary { Type = SummaryType.RosterShift, StartTime = start, FinishTime = start.AddHours(8.5), Description = "Night cover", Address = "1 High St" });

            Assert.Equal((start.ToLongDateString(), TextDecorations.Underline, false, false), (header.text, header.decorations, header.enabled, header.details));
            // A finish 8.5 hours after 09:00 shows as 17:30.
            Assert.Equal(("Night cover", TextDecorations.None, true, true, "09:00 - 17:30"), (shift.text, shift.decorations, shift.enabled, shift.details, shift.time));
            Assert.True(header.size > shift.size);
            // The last item shows empty text despite its Description.
            Assert.Equal(string.Empty, Show(new WorkSummary { Type = SummaryType.LastItem, Description = "end" }).text);
        }
    }
}
