/*
 * Photo question view that sizes its Skia canvas to the space left under the question status
 * layout. When attached to a parent, it gives the canvas to the bound QuestionItem. On each layout
 * pass it picks a photo: the submitted answer if it is valid Base64, or else the item's
 * Base64Image. It decodes that photo, stores a scale factor on the item and sets the canvas size
 * to the image size times that factor. With no photo, the canvas takes all the remaining height.
 * Services are resolved from the app's Prism container on every use.
 */
using System;
using BrivaVan.Utilities;
using BrivaVan.Interfaces;
using BrivaVan.Models.Forms.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;
using Prism;

namespace BrivaVan.Views
{
	public partial class PhotoViewTemplate : ContentView
	{
        /// <summary>
        /// A scaled canvas height below this value sets IsTemplateImageNotFitted on the root view
        /// model.
        /// </summary>
        private const int MINIMUM_HEIGHT = 100;

        public PhotoViewTemplate()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            
            // Assumes BindingContext is already a QuestionItem when the parent is set.
            var questionItem = ((QuestionItem)BindingContext);

            questionItem.PhotoCanvas = PhotoCanvas;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only negative sizes are skipped, so a width or height of zero still reaches the
            // calculation.
            if (width < 0 || height < 0)
                return;

            CalculateNewCanvasDimensions(width, height);
        }

        /// <summary>
        /// Sets the canvas size requests for the current size. It also sets _initMapOnce and
        /// IsTemplateImageNotFitted on the root view model, and ScaleFactor on the item.
        /// </summary>
        private void CalculateNewCanvasDimensions(double screenWidth, double screenHeight)
        {
            var photoQuestionItem = (QuestionItem)BindingContext;

            // A not-applicable question leaves the canvas size and the view model flags untouched.
            if (photoQuestionItem.NotApplicable)
                return;

            // Set on every layout pass of an applicable question, whether or not an image is
            // found.
            photoQuestionItem.RootViewModel._initMapOnce = true;

            // Height still free for the photo after the status layout's current height is taken
            // away.
            var remainHeight = screenHeight - QuestionStatusLayout.Height;

            // An empty result here sends control to the no-image branch below.
            var image64String = GetBase64String(photoQuestionItem);

            if (!string.IsNullOrEmpty(image64String))
            {
                // Decodes the Base64 string into an SKBitmap only to read its pixel width and
                // height.
                var originalImage = GetFileConverter().ConvertString64ToSKBitmap(image64String);

                // ScaleFactor must be stored on the item before the next two lines, because they
                // read it back from there.
                SetScaleFactor(remainHeight, screenWidth, originalImage, photoQuestionItem);

                // Example: with a factor of 0.5, an 801x601 image gives Math.Floor(300.5) = 300
                // tall and Math.Floor(400.5) = 400 wide.
                PhotoCanvas.HeightRequest = (int)Math.Floor(originalImage.Height * photoQuestionItem.ScaleFactor);
                PhotoCanvas.WidthRequest = (int)Math.Floor(originalImage.Width * photoQuestionItem.ScaleFactor);

                // With the 300 above the flag is false. A factor that brings the height to 99
                // would set it to true.
                photoQuestionItem.RootViewModel.IsTemplateImageNotFitted = PhotoCanvas.HeightRequest < MINIMUM_HEIGHT;
            }
            else
            {
                // With no image, the canvas fills all the remaining height, and its width request
                // keeps whatever value it had.
                PhotoCanvas.HeightRequest = screenHeight - QuestionStatusLayout.Height;
            }
        }

        /// <summary>
        /// Picks one of two FileExtensions helpers. The lower one is used when the image is bigger
        /// than the space in either dimension; the upper one is used when the image fits in both.
        /// Example: a 1000x500 image in 800 width by 600 height is too wide, so the lower helper is
        /// used.
        /// </summary>
        private void SetScaleFactor(double remainHeight, double screenWidth, SkiaSharp.SKBitmap originalImage, QuestionItem questionItem)
        {
            // Equality counts as fitting. A 600-tall image with exactly 600 remaining can still
            // use the upper helper.
            if (remainHeight < originalImage.Height || screenWidth < originalImage.Width)
            {
                questionItem.ScaleFactor = FileExtensions.GetLowerScaleFactorOfImageToScreen(originalImage, screenWidth, remainHeight);
            }
            else
            {
                questionItem.ScaleFactor = FileExtensions.GetUpperScaleFactorOfImageToScreen(originalImage, screenWidth, remainHeight);
            }
        }

        /// <summary>
        /// Prefers the submitted answer when it is a non-empty string that the file converter
        /// accepts as Base64. Otherwise it falls back to Base64Image, which may itself be empty.
        /// SubmissionValue must be a string or null for the cast to succeed.
        /// </summary>
        private string GetBase64String(QuestionItem questionItem)
        {
            var answerImage = (string)questionItem.SubmissionValue;

            if (string.IsNullOrEmpty(answerImage) || !GetFileConverter().IsBase64(answerImage, GetLoggingService()))
            {
                return questionItem.Base64Image;
            }
            else
            {
                return answerImage;
            }
        }

        /// <summary>
        /// Resolves the service from the application's Prism container on each call. Assumes
        /// Application.Current is the App class.
        /// </summary>
        private ILoggingService GetLoggingService()
        {
            return ((App)Application.Current).Container.Resolve<ILoggingService>();
        }

        private IFileConverter GetFileConverter()
        {
            return ((App)Application.Current).Container.Resolve<IFileConverter>();
        }
    }
}
