/*
 * Signature question view that gives its Skia canvas to the bound QuestionItem when attached to a
 * parent and sizes the canvas on each layout pass. The canvas height is the space left under the
 * question status layout, minus a bottom margin, capped at 250. A flag on the root view model
 * records whether an already-submitted signature image is taller than that uncapped space.
 */
using BrivaVan.Interfaces;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Utilities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;
using Prism;

namespace BrivaVan.Views
{
	public partial class SigViewTemplate : ContentView
	{
		public SigViewTemplate()
		{
			InitializeComponent();
		}

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Assumes BindingContext is already a QuestionItem when the parent is set.
            var signatureItem = (QuestionItem)BindingContext;

            signatureItem.SignatureCanvas = SignatureCanvas;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only negative sizes are skipped; zero still passes through.
            if (width < 0 || height < 0)
                return;
            
            var signatureItem = (QuestionItem)BindingContext;

            // A not-applicable question keeps its canvas size and flags as they were.
            if (signatureItem.NotApplicable)
                return;

            // Set on every layout pass of an applicable question, before any sizing is done.
            signatureItem.RootViewModel._initSignature = true;

            const double MAXIMUM_HEIGHT = 250;
            const double BOTTOM_MARGIN = 50;

            // Example: a height of 400 with a 60-tall status layout leaves 290, which is capped to
            // 250 below. A height of 200 leaves 90, which is used as it is.
            var remainHeight = height - QuestionStatusLayout.Height - BOTTOM_MARGIN;

            // Compared against the uncapped space. With 290 remaining, a 260-tall image is not
            // flagged, even though the canvas becomes only 250 tall.
            signatureItem.RootViewModel.IsSignatureNotFitted = IsExistingSignatureImageBiggerThanCurrentHeight(signatureItem, remainHeight);

            // A negative remainHeight, when the status layout and margin exceed the height, is
            // passed on unchanged.
            SignatureCanvas.HeightRequest = remainHeight > MAXIMUM_HEIGHT ? MAXIMUM_HEIGHT : remainHeight;
        }

        /// <summary>
        /// Decodes the submitted signature only to read its height. A null submission counts as
        /// fitting, and so does a height equal to the space. SubmissionValue must be a string when
        /// it is not null.
        /// </summary>
        private bool IsExistingSignatureImageBiggerThanCurrentHeight(QuestionItem questionItem, double remainHeight)
        {
            if (questionItem.SubmissionValue == null)
                return false;

            var originalImage = GetFileConverter().ConvertString64ToSKBitmap((string)questionItem.SubmissionValue);

            if (remainHeight >= originalImage.Height)
                return false;

            return true;
        }

        /// <summary>
        /// Resolves the converter from the application's Prism container on each call.
        /// </summary>
        private IFileConverter GetFileConverter()
        {
            return ((App)Application.Current).Container.Resolve<IFileConverter>();
        }
    }
}
