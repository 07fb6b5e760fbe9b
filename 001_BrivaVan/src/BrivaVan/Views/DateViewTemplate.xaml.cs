/*
 * Date question view that, after each layout pass with a positive size, tells the root view model
 * whether the date picker fits the space allowed.
 */
using System;
using BrivaVan.CustomControls;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.Sync;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class DateViewTemplate : ContentView
	{
		private const double SCALE_DOWN_SIZE = 2.5;

		public DateViewTemplate()
		{
			InitializeComponent();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			if (!(width > 0) || !(height > 0))
				return;

			// Example: a height of 300 gives Math.Round(300 / 2.5) = 120. The screen counts as big
			// enough only if the picker is at most 120 tall.
			var scalableImageHeight = Math.Round(height / SCALE_DOWN_SIZE);
			((QuestionItem)BindingContext).RootViewModel.IsScreenBigEnoughForDateTime = scalableImageHeight >= DatePicker.Height;
		}
    }
}
