/*
 * Lets the user draw blue strokes over a photo on a SkiaSharp canvas and save the result as a
 * JPEG. OnNavigatedTo loads the photo at the given path into a bitmap and records the target
 * folder and file name. Each repaint draws the scaled bitmap when it is not yet marked as drawn,
 * then all strokes, updates button visibility, and re-encodes the surface after a finished stroke,
 * undo or redo. Touch events build one path per touch id and move it to the completed list on
 * release; undo and redo move paths between that list and a stack. Save writes the last encoding
 * to local storage, and the saved file is passed back to the previous page.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using System;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using PCLStorage;
using System.IO;
using System.Collections.Concurrent;

namespace BrivaVan.ViewModels
{
    public class EditPhotoPageViewModel : BindableBase, INavigationAware
    {
        private readonly IFileConverter _fileConverter;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly ILoggingService _loggingService;
        private readonly INavigationService _navigationService;
        private DelegateCommand<SKPaintSurfaceEventArgs> _paintCommand;
        private DelegateCommand<SKTouchEventArgs> _fingerPaintCommand;
        /// <summary>
        /// Copied from the incoming NavigateFromTour parameter and handed back in OnNavigatedFrom,
        /// so the previous page still receives it.
        /// </summary>
        private bool _navigatedFromTour;
        private string _photoPath;
        private string _directoryName;
        private string _fileName;
        /// <summary>
        /// Set by Save, cleared by ClearAnswer, and passed back under "EditPhotoPage" when leaving
        /// the page.
        /// </summary>
        private IFile _file;
        /// <summary>
        /// Set by Undo and Redo so the next paint re-encodes the canvas even though no stroke was
        /// just finished.
        /// </summary>
        private bool _updateImage;
        /// <summary>
        /// Set when a stroke is released. DrawPath reads it to empty the redo stack, and
        /// ConvertImageAsBytes clears it after encoding.
        /// </summary>
        public bool _isFingerPainting;
        private SKBitmap _bitmap;
        /// <summary>
        /// The JPEG bytes of the most recent encoded surface, which Save writes to disk.
        /// </summary>
        private byte[] _imageBytes;
        private bool _alreadyHandlingTap;
        private bool _undoVisibility;
        private bool _redoVisibility;
        private bool _saveVisibility;
        private bool _clearAnswerVisibility;
        private DelegateCommand _clearAnswerCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand _undoCommand;
        private DelegateCommand _redoCommand;
        /// <summary>
        /// Keyed by touch id, so each finger draws its own path at the same time.
        /// </summary>
        private Dictionary<long, SKPath> inProgressPaths = new Dictionary<long, SKPath>();
        private IList<SKPath> completedPaths = new List<SKPath>();
        /// <summary>
        /// The redo stack: Undo pushes, Redo pops, and it is emptied when a new stroke finishes or
        /// the drawing is reset.
        /// </summary>
        private ConcurrentStack<SKPath> deletedCompletedPaths = new ConcurrentStack<SKPath>();


        public EditPhotoPageViewModel(IFileConverter fileConverter, IAlertService alertService, ITranslator translator, ILoggingService loggingService,
            INavigationService navigationService)
        {
            _fileConverter = fileConverter;
            _alertService = alertService;
            _translator = translator;
            _loggingService = loggingService;
            _navigationService = navigationService;
        }


        public DelegateCommand<SKPaintSurfaceEventArgs> PaintCommand => _paintCommand ?? (_paintCommand = new DelegateCommand<SKPaintSurfaceEventArgs>(PaintSurface));

        /// <summary>
        /// Order matters: a rotation reset happens before drawing, the image goes under the
        /// strokes, and the encoding comes last so the snapshot includes everything drawn in this
        /// pass.
        /// </summary>
        private void PaintSurface(SKPaintSurfaceEventArgs args)
        {
            // If Image Is Not Uploaded yet, don't draw
            if (string.IsNullOrEmpty(_photoPath) || _bitmap == null) return;


            // If is Screen Rotated, Clear All Lists and Current Image
            if (isScreenRotated)
            {
                // This clears all strokes and the redo stack and unmarks the image, so the bitmap
                // is drawn again at the new canvas size.
                ResetListAndValues();
            }

            // Show Selected Image
            if (!_hasImageBeenDrawed)
            {
                drawImageBitmap(args);
            }

            // Draw Paths
            DrawPath(args.Surface.Canvas);

            // Enable Functional Buttons Visibility
            EnableFunctionalityVisibility();

            if (_isFingerPainting || _updateImage)
            {
                // Runs only after a stroke is released or after an undo or redo, so a paint caused
                // by a finger moving does not re-encode the image.
                ConvertImageAsBytes(args.Surface);
            }
        }
        
        /// <summary>
        /// Snapshots the whole surface and encodes it as a JPEG at quality 100, then clears both
        /// flags so later paints skip encoding until the drawing changes again.
        /// </summary>
        private void ConvertImageAsBytes(SKSurface surface)
        {
            using (SKImage image = surface.Snapshot())
            using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 100))
            {
                _imageBytes = data.ToArray();
            }
            _updateImage = false;
            _isFingerPainting = false;
        }
        /// <summary>
        /// Example: one completed path and an empty redo stack show clear, save and undo, and hide
        /// redo. A path still being drawn also counts.
        /// </summary>
        private void EnableFunctionalityVisibility()
        {
            if (completedPaths.Count > 0 || inProgressPaths.Count > 0)
            {
                ClearAnswerVisibility = true;
                SaveVisibility = true;
                UndoVisibility = true;
            }
            else
            {
                ClearAnswerVisibility = false;
                SaveVisibility = false;
                UndoVisibility = false;
            }

            RedoVisibility = (deletedCompletedPaths.Count > 0);
        }

        /// <summary>
        /// A true _isFingerPainting here means a stroke was just released, so undone paths can no
        /// longer be redone. Completed paths are drawn before in-progress ones, all with a 2-pixel
        /// blue stroke.
        /// </summary>
        private void DrawPath(SKCanvas canvas)
        {
            // Empty Backup List if Current Painting is Started By Finger
            if (_isFingerPainting)
            {
                deletedCompletedPaths.Clear();
            }

            SKPaint strokePaint = new SKPaint
            {
                Color = Color.Blue.ToSKColor(),
                Style = SKPaintStyle.Stroke,
                FilterQuality = SKFilterQuality.High,
                StrokeWidth = 2
            };

            // Draw Completed Paths
            foreach (SKPath path in completedPaths)
            {
                canvas.DrawPath(path, strokePaint);
            }

            // Draw NOT Completed Paths
            foreach (SKPath path in inProgressPaths.Values)
            {
                canvas.DrawPath(path, strokePaint);
            }
        }

        /// <summary>
        /// The bitmap is resized with Lanczos3 to exactly the canvas width and height, so it fills
        /// the canvas without keeping its aspect ratio. The resized copy is disposed once it has
        /// been drawn.
        /// </summary>
        private void drawImageBitmap(SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            SKImageInfo imageInfo = args.Info;
            SKImageInfo info = new SKImageInfo(imageInfo.Width, imageInfo.Height, imageInfo.ColorType, imageInfo.AlphaType, imageInfo.ColorSpace);
            using (SKBitmap bitmap = _bitmap.Resize(info, SKBitmapResizeMethod.Lanczos3))
            {
                canvas.DrawBitmap(bitmap, 0, 0, null);
            }
            _hasImageBeenDrawed = true;
        }

        public DelegateCommand<SKTouchEventArgs> FingerPaintCommand => _fingerPaintCommand ?? (_fingerPaintCommand = new DelegateCommand<SKTouchEventArgs>(FingerPaint));

        /// <summary>
        /// A fresh path is built on every call but kept only for a Pressed touch; Moved extends the
        /// stored path for that touch id instead.
        /// </summary>
        private void FingerPaint(SKTouchEventArgs fingerTouchPathInfo)
        {
            SKPath path = new SKPath
            {
                FillType = SKPathFillType.EvenOdd
            };

            if (fingerTouchPathInfo != null)
            {
                switch (fingerTouchPathInfo.ActionType)
                {
                    case SKTouchAction.Pressed:
                        // A second Pressed event for an id already in progress is ignored, which
                        // keeps the first path.
                        if (!inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            path.MoveTo(fingerTouchPathInfo.Location);
                            inProgressPaths.Add(fingerTouchPathInfo.Id, path);
                        }
                        break;

                    case SKTouchAction.Moved:
                        if (inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            path = inProgressPaths[fingerTouchPathInfo.Id];
                            path.LineTo(fingerTouchPathInfo.Location);
                        }
                        break;

                    case SKTouchAction.Released:
                        // Only a released stroke becomes undoable and triggers a re-encode; a
                        // cancelled one is discarded without being kept.
                        if (inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            completedPaths.Add(inProgressPaths[fingerTouchPathInfo.Id]);
                            inProgressPaths.Remove(fingerTouchPathInfo.Id);
                            _isFingerPainting = true;
                        }
                        break;

                    case SKTouchAction.Cancelled:
                        if (inProgressPaths.ContainsKey(fingerTouchPathInfo.Id))
                        {
                            inProgressPaths.Remove(fingerTouchPathInfo.Id);
                        }
                        break;

                    case SKTouchAction.Entered:
                        break;

                    case SKTouchAction.Exited:
                        break;
                }

                // Consume touch events
                fingerTouchPathInfo.Handled = true;
                // This requests a repaint, which runs PaintSurface. CanvasView must therefore be
                // assigned before any touch arrives.
                CanvasView.InvalidateSurface();
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (_file != null)
            {
                parameters.Add("EditPhotoPage", _file);
            }

            if (_navigatedFromTour)
            {
                parameters.Add("NavigateFromTour", true);
            }
        }

        /// <summary>
        /// The file is read into bytes, turned into Base64, and converted to a bitmap. If any step
        /// throws, the user sees an error alert and _bitmap stays null, so PaintSurface draws
        /// nothing.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("EditPhoto"))
            {
                _photoPath = parameters.GetValue<string>("EditPhoto");

                try
                {
                    string resourceData = Convert.ToBase64String(await _fileConverter.FileToByteArrayAsync(_photoPath));
                    _bitmap = _fileConverter.ConvertString64ToSKBitmap(resourceData);
                }
                // If IO Exception Occured, Notify User With Alert
                catch (Exception ex)
                {
                    OperationDetail editPhotoErrorinIO = new OperationDetail(999, ex, "");
                    await _alertService.DisplayAlertUsingErrorInfo(editPhotoErrorinIO);
                }
            }

            if (parameters.ContainsKey("PhotoDirectory"))
            {
                (string FileName, string DirectoryName) DirectoryAndFileName = parameters.GetValue<(string, string)>("PhotoDirectory");
                _fileName = DirectoryAndFileName.Item1;
                _directoryName = DirectoryAndFileName.Item2;
            }

            SaveVisibility = false;
            CanvasView.InvalidateSurface();

            // A missing key counts as false.
            _navigatedFromTour = parameters.ContainsKey("NavigateFromTour") ? parameters.GetValue<bool>("NavigateFromTour") : false;
        }

        public SKCanvasView CanvasView { get; set; }
        bool _hasImageBeenDrawed { get; set; }
        /// <summary>
        /// Set from outside this class; while true, the next paint clears the drawing.
        /// </summary>
        public bool isScreenRotated { get; set; }
        private bool AlreadyHandlingTap
        {
            get { return _alreadyHandlingTap; }
            set { SetProperty(ref _alreadyHandlingTap, value); ; }
        }

        public bool UndoVisibility
        {
            get { return _undoVisibility; }
            set { SetProperty(ref _undoVisibility, value); }
        }

        public bool RedoVisibility
        {
            get { return _redoVisibility; }
            set { SetProperty(ref _redoVisibility, value); }
        }

        public bool SaveVisibility
        {
            get { return _saveVisibility; }
            set { SetProperty(ref _saveVisibility, value); }
        }

        public bool ClearAnswerVisibility
        {
            get { return _clearAnswerVisibility; }
            set { SetProperty(ref _clearAnswerVisibility, value); }
        }

        public DelegateCommand ClearAnswerCommand => _clearAnswerCommand ??
                                                (_clearAnswerCommand = new DelegateCommand(ClearAnswer,
                                                () => !AlreadyHandlingTap)).ObservesProperty(() => AlreadyHandlingTap);

        /// <summary>
        /// Clears nothing unless the user confirms. On Yes it removes all strokes and the redo
        /// stack, drops the saved file so none is passed back, and repaints the bare image.
        /// </summary>
        private async void ClearAnswer()
        {
            AlreadyHandlingTap = true;

            bool clearDraw = await hasToClearTheDrawing();
            // If User Selected No From Window, Return
            if (!clearDraw)
            {
                AlreadyHandlingTap = false;
                return;
            }

            ResetListAndValues();
            _file = null;
            CanvasView.InvalidateSurface();
            AlreadyHandlingTap = false;
        }

        private void ResetListAndValues()
        {
            _hasImageBeenDrawed = false;
            deletedCompletedPaths.Clear();
            completedPaths.Clear();
            inProgressPaths.Clear();
            isScreenRotated = false;
        }

        /// <summary>
        /// Returns true only when the user picks the Yes option of the translated prompt.
        /// </summary>
        private async Task<bool> hasToClearTheDrawing()
        {
            bool ClearDraw = await _alertService.DisplayAlertAsync(null,
            _translator.GetValue("ClearAnswerPrompt"), _translator.GetValue("Yes"), _translator.GetValue("No"));

            return ClearDraw;
        }

        public DelegateCommand SaveCommand => _saveCommand ?? (_saveCommand = new DelegateCommand(Save,
                                                () => !AlreadyHandlingTap)).ObservesProperty(() => AlreadyHandlingTap);

        /// <summary>
        /// Opens the folder, creating it if needed, replaces any existing file with the given name,
        /// and writes the last encoded bytes to it. It then shows a saved alert, hides the save
        /// button and goes back. Any exception is logged and shown as an error alert, and the page
        /// stays open.
        /// </summary>
        private async void Save()
        {
            try
            {
                AlreadyHandlingTap = true;

                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(this._directoryName, CreationCollisionOption.OpenIfExists);
                IFile fileForPhoto = await folder.CreateFileAsync(this._fileName ?? "", CreationCollisionOption.ReplaceExisting);
                _file = fileForPhoto;
                AlreadyHandlingTap = false;

                using (Stream stream = await _file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    // Writes the whole buffer from the most recent encoding, which can come from
                    // an earlier paint than the current screen.
                    stream.Write(_imageBytes, 0, _imageBytes.Length);
                }

                await _alertService.DisplayAlertWithTitle(_translator.GetValue("Saved"));
                this.SaveVisibility = false;

                // to return back where we want(Audit Tours or Form ) we are using GoBackAsync() instead 
                // of hard coding page names. 
                await _navigationService.GoBackAsync();
            }
            catch (Exception ex)
            {
                _loggingService.Warn("Exception occured when Save photo :" + ex.Message);
                _loggingService.Debug("Exception occured when Save photo :" + ex.StackTrace);
                OperationDetail photoSaveErrorinIO = new OperationDetail(999, ex, "");
                await _alertService.DisplayAlertUsingErrorInfo(photoSaveErrorinIO);
            }
        }

        public DelegateCommand UndoCommand => _undoCommand ?? (_undoCommand = new DelegateCommand(Undo));

        /// <summary>
        /// completedPaths must hold at least one path. The last stroke moves onto the redo stack,
        /// and both flags are set so the next paint draws the image again and re-encodes it.
        /// </summary>
        private void Undo()
        {
            int tempPathLastIndex = completedPaths.Count - 1;
            deletedCompletedPaths.Push(completedPaths[tempPathLastIndex]);
            completedPaths.RemoveAt(tempPathLastIndex);

            _updateImage = true;
            _hasImageBeenDrawed = false;

            CanvasView.InvalidateSurface();
        }

        public DelegateCommand RedoCommand => _redoCommand ?? (_redoCommand = new DelegateCommand(Redo));

        /// <summary>
        /// An empty redo stack does nothing. Otherwise the most recently undone path goes back on
        /// top, and the repaint is set up the same way as in Undo.
        /// </summary>
        private void Redo()
        {
            if (deletedCompletedPaths.TryPop(out SKPath restoredPath))
            {
                completedPaths.Add(restoredPath);
                _updateImage = true;
                _hasImageBeenDrawed = false;
                CanvasView.InvalidateSurface();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
           
        }
    }
}
