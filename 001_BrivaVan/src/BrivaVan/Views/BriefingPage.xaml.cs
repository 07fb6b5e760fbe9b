/*
 * Briefing page that handles a button press by asking the page's view model to show the pressed
 * occurrence's incident history under its title.
 */
using System;
using BrivaVan.Models.Briefing;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class BriefingPage : ContentPage
	{
		public BriefingPage()
		{
			InitializeComponent();
		}

        private void Button_OnPressed(object sender, EventArgs e)
        {
			var s = (Button) sender;
			// Each guard quits silently: the button has no parameter, the binding context is not a
			// BriefingPageViewModel, or the occurrence has no history.
			if (s.CommandParameter == null) return;
			var s2 = (DailyOccurrence) s.CommandParameter;
			if(!(BindingContext is BriefingPageViewModel viewModel))return;
			if (s2.History == null) return;
			viewModel.ShowIncidentHistory(s2.Title, s2.History);
		}
    }
}
