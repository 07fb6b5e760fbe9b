/*
 * Drives a page where the user takes a selfie and an ID card photo and then submits them. At
 * construction it snapshots the punch response data from the configuration manager, copies its
 * proof-of-presence token, and picks the PIN according to the user mode. Both take-photo commands
 * go through TakePhoto, which captures or replaces a file and returns its path together with an
 * in-memory image for binding. Submit first checks token expiry, then checks the photos the punch
 * response asks for, and only then runs the upload workflow. It navigates home on success, on an
 * unexpected failure or after expiry, and leaving the page deletes any photo files still recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Features;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Prism supplies the constructor dependencies and delivers the navigation callbacks; of those,
    /// only OnNavigatedFrom does any work.
    /// </summary>
    public class PhotosUploaderPageViewModel : BindableBase, INavigationAware, INavigatedAware, INavigatingAware
    {
        private readonly IAlertService _alertService;
        private readonly IMediaService _mediaService;
        private readonly ICameraOptionsService _cameraOptionsService;
        private readonly ICredentials _credentials;
        private readonly INavigationService _navigationService;
        private readonly IFileConverter _fileConverter;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IConfigurationManager _configurationManager;
        private readonly IFilenameGenerationService _filenameGenerationService;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly IPopWorkflow _popWorkflow;

        /// <summary>
        /// Captured once in the constructor; its two photo flags decide both which photo views are
        /// shown and which photos Submit requires.
        /// </summary>
        private PunchResponseData _response;
        /// <summary>
        /// Copied from the same punch response as _response.ProofOfPresenceToken and passed to the
        /// submit workflow along with the photo paths.
        /// </summary>
        private string _sasToken;
        /// <summary>
        /// A path stays null until a capture returns a non-blank filename; a non-empty path is what
        /// counts as "photo taken" for the retake prompt, the validation in
        /// AreNotAllNecessaryPhotosTaken and the cleanup in OnNavigatedFrom.
        /// </summary>
        private string _selfieSourcePath;
        private string _idCardPhotoSourcePath;

        private DelegateCommand<ItemTappedEventArgs> _takeSelfieCommand;
        private DelegateCommand<ItemTappedEventArgs> _takeIdCardPhotoCommand;
        private DelegateCommand<ItemTappedEventArgs> _submitCommand;
        private ImageSource _selfieImageSource;
        private ImageSource _idImageSource;


        /// <summary>
        /// _configurationManager must be assigned before the last three lines run, because
        /// _response, SetSasToken and SetPinForPhotosUploading all read from it.
        /// </summary>
        public PhotosUploaderPageViewModel(IAlertService alertService, IMediaService mediaService,
            ICameraOptionsService cameraOptionsService, ICredentials credentials, INavigationService navigationService,
            IFileConverter fileConverter, IApplicationProperties applicationProperties,
            IActivityIndicatorService activityIndicatorService,
            IFilenameGenerationService filenameGenerationService,
            IFeatureBaseWorkflow featureBaseWorkflow, ILoggingService loggingService, ITranslator translator,
            IPopWorkflow popWorkflow, IConfigurationManager configurationManager)
        {
            _alertService = alertService;
            _mediaService = mediaService;
            _cameraOptionsService = cameraOptionsService;
            _credentials = credentials;
            _navigationService = navigationService;
            _fileConverter = fileConverter;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
            _configurationManager = configurationManager;
            _filenameGenerationService = filenameGenerationService;
            _featureBaseWorkflow = featureBaseWorkflow;
            _loggingService = loggingService;
            _translator = translator;
            _popWorkflow = popWorkflow;
            _response = _configurationManager.PunchResponseData;
            SetSasToken();
            SetPinForPhotosUploading();
        }

        /// <summary>
        /// Leaves _sasToken null when the manager or its punch response is null.
        /// </summary>
        private void SetSasToken()
        {
            if (_configurationManager != null && _configurationManager.PunchResponseData != null)
            {
                _sasToken = _configurationManager.PunchResponseData.ProofOfPresenceToken;
            }
        }

        /// <summary>
        /// In multi-user mode the PIN comes from the shared "SharedMultiUserPin" application
        /// property, and Pin stays null if that key is absent; any other mode uses the PIN from the
        /// stored credentials.
        /// </summary>
        private void SetPinForPhotosUploading()
        {
            if (_configurationManager.AppUserMode == UserMode.Multi)
            {
                if (_applicationProperties.ContainsKey("SharedMultiUserPin"))
                {
                    Pin = (string) _applicationProperties.GetValueForKey("SharedMultiUserPin");
                }
            }
            else
            {
                Pin = _credentials.Pin;
            }
        }


        public string SelfieSourcePath
        {
            get => _selfieSourcePath;
            set => SetProperty(ref _selfieSourcePath, value);
        }

        public string IdCardPhotoSourcePath
        {
            get => _idCardPhotoSourcePath;
            set => SetProperty(ref _idCardPhotoSourcePath, value);
        }

        /// <summary>
        /// Each command is created on first access and reused afterwards, so bindings always see
        /// the same instance.
        /// </summary>
        public DelegateCommand<ItemTappedEventArgs> TakeSelfieCommand => _takeSelfieCommand ??
                                                                         (_takeSelfieCommand =
                                                                             new DelegateCommand<ItemTappedEventArgs>(
                                                                                 TakeSelfie));

        /// <summary>
        /// Passes the current path so TakePhoto can tell a first capture from a retake; the
        /// properties change only when a non-blank path comes back, so a cancelled first capture
        /// leaves both untouched.
        /// </summary>
        private async void TakeSelfie(ItemTappedEventArgs itemTappedEventArgs)
        {
            var photoOptions = _cameraOptionsService.GetSelfieSettings(_filenameGenerationService.GetSelfieFilename());
            (string selfieSourcePath, var selfieImageSource) = await TakePhoto(photoOptions, SelfieSourcePath);
            if (!string.IsNullOrWhiteSpace(selfieSourcePath))
            {
                SelfieSourcePath = selfieSourcePath;
                SelfieImageSource = selfieImageSource;
            }
        }

        /// <summary>
        /// Returns the path the caller should keep plus an ImageSource for it. With no path yet,
        /// the camera opens directly; with an existing path, the user is first asked whether to
        /// retake, using translated strings. Answering "No" returns the old path, and its image is
        /// rebuilt from the file.
        /// </summary>
        private async Task<(string, ImageSource)> TakePhoto(StoreCameraMediaOptions photoOptions,
            string sourcePath,
            string imageDirectory = "photobookon_photos")
        {
            ImageSource imageSource;
            if (string.IsNullOrEmpty(sourcePath))
            {
                var photoInformation = await _mediaService.TakePhoto(
                    photoOptions,
                    imageDirectory);
                if (!string.IsNullOrWhiteSpace(photoInformation.Filename))
                {
                    sourcePath = photoInformation.Filename;
                }
            }
            else if (await _alertService.DisplayAlertAsync(_translator.GetValue("RetakePhoto"),
                _translator.GetValue("RetakePhotoQuestion"), _translator.GetValue("Yes"), _translator.GetValue("No")))
            {
                // The old file is deleted only after the new capture has produced a filename, so
                // cancelling a retake keeps the previous photo on disk and in use.
                var replacedPhoto = await _mediaService.TakePhoto(
                    photoOptions,
                    imageDirectory);
                if (!string.IsNullOrWhiteSpace(replacedPhoto.Filename))
                {
                    await PclStorageHelper.DeleteFileAsync(sourcePath);
                    _loggingService.Trace("Photo deleted : " + sourcePath);
                    sourcePath = replacedPhoto.Filename;
                }
            }

            imageSource = null;
            if (!string.IsNullOrEmpty(sourcePath))
            {
                // The file is read fully into a byte array so both streams can be disposed here;
                // the ImageSource factory then creates a fresh MemoryStream over those bytes each
                // time the image is loaded.
                byte[] imageBytes;
                using (var stream = await _fileConverter.FileToStreamAsync(sourcePath))
                using (var memory = new MemoryStream())
                {
                    await stream.CopyToAsync(memory);
                    imageBytes = memory.ToArray();
                }
                imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
            }

            // Also logs when no photo resulted, in which case the logged path is empty.
            _loggingService.Trace("Photo Taken : " + sourcePath);
            return (sourcePath, imageSource);
        }

        public DelegateCommand<ItemTappedEventArgs> TakeIdCardPhotoCommand
        {
            get
            {
                if (_takeIdCardPhotoCommand == null)
                    _takeIdCardPhotoCommand =
                        new DelegateCommand<ItemTappedEventArgs>(UpdateIdCardPhoto);
                return _takeIdCardPhotoCommand;
            }
        }

        /// <summary>
        /// Same flow as TakeSelfie, but with ID badge camera settings and the ID card path and
        /// preview.
        /// </summary>
        private async void UpdateIdCardPhoto(ItemTappedEventArgs itemTappedEventArgs)
        {
            var photoOptions = _cameraOptionsService.GetIdBadgeSettings(_filenameGenerationService.GetIdCardFilename());
            (string idCardPhotoSourcepath, var idImageSource) =
                await TakePhoto(photoOptions, IdCardPhotoSourcePath);
            if (!string.IsNullOrWhiteSpace(idCardPhotoSourcepath))
            {
                IdCardPhotoSourcePath = idCardPhotoSourcepath;
                IdImageSource = idImageSource;
            }
        }

        public DelegateCommand<ItemTappedEventArgs> SubmitCommand => _submitCommand ??
                                                                     (_submitCommand = new DelegateCommand<ItemTappedEventArgs>(
                                                                         Submit));

        /// <summary>
        /// The activity indicator is shown for the whole run and hidden in finally on every exit.
        /// When the expiry check trips, the 705 alert and home navigation happen first, and
        /// execution then continues with that 705 result through the steps below.
        /// </summary>
        private async void Submit(ItemTappedEventArgs obj)
        {
            try
            {
                _activityIndicatorService.ShowLoading(true, _translator.GetValue("Loading"));
                (var operationResult, bool isSettingsStillAvailable) = await RunNonUiUploadPhotosAsync();
                if (isSettingsStillAvailable)
                {
                    await NavigateToHomePageAfterExpiration();
                }

                var operationDetail = operationResult.OperationDetail;
                // Stores the negation of IsError, so the saved "ProofOfPresenceDone" value is true
                // only for an error-free result.
                _applicationProperties.SaveProperty("ProofOfPresenceDone", !operationDetail.IsError);
                await _alertService.CheckAndDisplayAlertIfError(operationDetail);
                // Pauses three seconds whether or not there was an error; only an error-free
                // result then navigates home, and otherwise the user stays on this page.
                await Task.Delay(3000);
                if (!operationDetail.IsError)
                {
                    await _navigationService.NavigateAsync(new Uri("app:///RootPage/HomePage"));
                }
            }
            catch (OperationCanceledException canceledException)
            {
                _loggingService.Warn("Operation canceled exception when uploading photos : " +
                                     $"Exception : {canceledException.Message}");
                _loggingService.Debug("Operation canceled exception when uploading photos " +
                                      $": Exception : {canceledException.StackTrace}");
            }
            catch (Exception exception)
            {
                // Exceptions whose message contains "rootpage" in any letter case skip the alert
                // and logging; every other exception is shown as a failed request. In both cases
                // the handler then navigates home.
                if (!exception.Message.ToLower().Contains("rootpage"))
                {
                    var operationDetail =
                        new OperationDetail((int) RequestResult.RequestFailed, exception,
                            "");
                    await _alertService.DisplayAlertUsingErrorInfo(operationDetail);
                    _loggingService.Warn("Exception ocuured when uploading photos " +
                                         $": Exception : {exception.Message}");
                    _loggingService.Debug("Exception ocuured when uploading photos " +
                                          $": Exception : {exception.StackTrace}");
                }

                await _navigationService.NavigateAsync(new Uri("app:///RootPage/HomePage"));
            }
            finally
            {
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// The flag named isSettingsStillAvailable holds the result of IsAccessExpired. When it is
        /// true the method returns code 705 at once, without checking photos or uploading. The
        /// checks run in the order expiry, photos, upload, so only the first failing check is
        /// reported.
        /// </summary>
        private async Task<(OperationResult operationResult, bool isSettingsStillAvailable)>
            RunNonUiUploadPhotosAsync()
        {
            bool isSettingsStillAvailable = AccessKeyExpirationValidator.IsAccessExpired(_response.ProofOfPresenceToken);
            if (isSettingsStillAvailable)
            {
                return (new OperationResult(new OperationDetail(705)), isSettingsStillAvailable);
            }
            var notAllNecessaryPhotosTaken = AreNotAllNecessaryPhotosTaken();
            if (notAllNecessaryPhotosTaken != null)
            {
                return (new OperationResult(notAllNecessaryPhotosTaken), isSettingsStillAvailable);
            }

            // The upload runs inside the feature workflow wrapper. ConfigureAwait(false) affects
            // only the resumption inside this method; Submit awaits without it and resumes on its
            // own captured context.
            var outcome =
                await _featureBaseWorkflow.RunNonUiWorkflow(
                    () => _popWorkflow.SubmitPhotosWorkflow(Pin, _response,
                        _applicationProperties.GetDeviceId(), SelfieSourcePath,
                        IdCardPhotoSourcePath,
                        _sasToken)).ConfigureAwait(false);
            return (outcome, isSettingsStillAvailable);
        }

        /// <summary>
        /// Awaits the alert for code 705 before starting navigation.
        /// </summary>
        private async Task NavigateToHomePageAfterExpiration()
        {
            await _alertService.DisplayAlertForCode(705);
            await _navigationService.NavigateAsync(new Uri("app:///RootPage/HomePage"));
        }

        /// <summary>
        /// Returns null when every photo the punch response asks for has a path; otherwise it logs
        /// the translated message and returns the OperationDetail for the first gap. With both
        /// required: no photos gives 700, ID card only gives 690, selfie only gives 695. With one
        /// required: 690 for a missing selfie or 695 for a missing ID card. With neither required:
        /// null.
        /// </summary>
        private OperationDetail AreNotAllNecessaryPhotosTaken()
        {
            if (_response.hasEmployeePhotoBookOn && _response.hasIdCardPhotoBookOn)
            {
                if (string.IsNullOrEmpty(SelfieSourcePath) && string.IsNullOrEmpty(IdCardPhotoSourcePath))
                {
                    _loggingService.Debug("Alert : " + _translator.GetValue("ErrorCode_" + 700));
                    return new OperationDetail(700);
                }

                if (string.IsNullOrEmpty(SelfieSourcePath))
                {
                    _loggingService.Debug("Alert : " + _translator.GetValue("ErrorCode_" + 690));
                    return new OperationDetail(690);
                }

                if (string.IsNullOrEmpty(IdCardPhotoSourcePath))
                {
                    _loggingService.Debug("Alert : " + _translator.GetValue("ErrorCode_" + 695));
                    return new OperationDetail(695);
                }
            }
            else
            {
                // When only one flag is set, only that photo is checked; a photo taken for the
                // other kind plays no part.
                if (_response.hasEmployeePhotoBookOn)
                {
                    if (string.IsNullOrEmpty(SelfieSourcePath))
                    {
                        _loggingService.Debug("Alert : " + _translator.GetValue("ErrorCode_" + 690));
                        return new OperationDetail(690);
                    }
                }
                else if (_response.hasIdCardPhotoBookOn)
                {
                    if (string.IsNullOrEmpty(IdCardPhotoSourcePath))
                    {
                        _loggingService.Debug("Alert : " + _translator.GetValue("ErrorCode_" + 695));
                        return new OperationDetail(695);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The bound visibility uses the same flags as AreNotAllNecessaryPhotosTaken, so only the
        /// photo views that Submit will require are shown.
        /// </summary>
        public bool IsIdCardViewVisible => _response.hasIdCardPhotoBookOn;

        public bool IsSelfieViewVisible => _response.hasEmployeePhotoBookOn;

        /// <summary>
        /// Set only by SetPinForPhotosUploading during construction, and sent with the photos in
        /// the submit workflow.
        /// </summary>
        private string Pin { get; set; }

        /// <summary>
        /// Deletes each captured photo file when the page is left, whatever the navigation target.
        /// </summary>
        public async void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!string.IsNullOrWhiteSpace(SelfieSourcePath))
            {
                await PclStorageHelper.DeleteFileAsync(SelfieSourcePath);
                _loggingService.Trace("Photo deleted : " + SelfieSourcePath);
            }

            if (!string.IsNullOrWhiteSpace(IdCardPhotoSourcePath))
            {
                await PclStorageHelper.DeleteFileAsync(IdCardPhotoSourcePath);
                _loggingService.Trace("Photo deleted : " + IdCardPhotoSourcePath);
            }
        }

        /// <summary>
        /// Nothing is prepared on arrival, because all state is set up in the constructor.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// TakeSelfie sets this together with SelfieSourcePath, so the preview matches the file
        /// that will be uploaded.
        /// </summary>
        public ImageSource SelfieImageSource
        {
            get => _selfieImageSource;
            set => SetProperty(ref _selfieImageSource, value);
        }

        public ImageSource IdImageSource
        {
            get => _idImageSource;
            set => SetProperty(ref _idImageSource, value);
        }
    }
}
