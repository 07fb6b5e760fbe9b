/*
 * Manages the photo list shown for an incident or a tour location. OnNavigatedTo takes the photos,
 * the title used in file names and the service type from the navigation parameters. The take, edit
 * and delete commands then change the collection and the photo files, and OnNavigatedFrom hands
 * the collection back under "photos". The service type picks both the file name generator and the
 * folder, so it must arrive before a photo is taken. Take and edit set the shared
 * AlreadyHandlingTap flag, which disables all three commands while either one is awaiting.
 */
using System.Collections.ObjectModel;
using System.IO;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.ViewModels
{
    /// <summary>
    /// Photos of an incident or a tour location. The first item, with an empty path, is the
    /// placeholder the pages keep; taken photos are added after it and the collection goes back
    /// under "photos".
    /// </summary>
    public class PhotosCollectionPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService _navigationService;
        private readonly IMediaService _mediaService;
        private readonly ICameraOptionsService _cameraOptionsService;
        private readonly IFilenameGenerationService _filenameGenerationService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        /// <summary>
        /// Starts empty rather than null, so Add and Remove work even when no photos were passed
        /// in.
        /// </summary>
        private ObservableCollection<PhotoItem> _photos = new ObservableCollection<PhotoItem>();
        private string _titleWithoutSpaces;
        /// <summary>
        /// Keeps the enum's default until SERVICE_TYPE arrives. Any value other than Incident uses
        /// the tour location file name and folder.
        /// </summary>
        private ServiceType _serviceType;
        private bool _alreadyHandlingTap;
        private DelegateCommand _takePhotoCommand;
        private DelegateCommand<PhotoItem> _editPhotoCommand;
        private DelegateCommand<PhotoItem> _deletePhotoCommand;

        public PhotosCollectionPageViewModel(INavigationService navigationService, IMediaService mediaService,
            ICameraOptionsService cameraOptionsService, IFilenameGenerationService filenameGenerationService, IActivityIndicatorService activityIndicatorService)
        {
            _activityIndicatorService = activityIndicatorService;
            _navigationService = navigationService;
            _mediaService = mediaService;
            _cameraOptionsService = cameraOptionsService;
            _filenameGenerationService = filenameGenerationService;
        }

        public ObservableCollection<PhotoItem> Photos
        {
            get => _photos;
            set => SetProperty(ref _photos, value);
        }

        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        /// <summary>
        /// Incident photos and tour location photos are kept in their own folders, as temp files
        /// until the incident or location is saved.
        /// </summary>
        private string PhotoDirectory => _serviceType == ServiceType.Incident ? Constants.INCIDENT_PHOTOS_DIRECTORY : Constants.TOUR_LOCATION_PHOTOS_DIRECTORY;

        public DelegateCommand TakePhotoCommand => _takePhotoCommand ?? (_takePhotoCommand =
            new DelegateCommand(TakePhoto, () => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        public DelegateCommand<PhotoItem> EditPhotoCommand => _editPhotoCommand ?? (_editPhotoCommand =
            new DelegateCommand<PhotoItem>(EditPhoto, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        public DelegateCommand<PhotoItem> DeletePhotoCommand => _deletePhotoCommand ?? (_deletePhotoCommand =
            new DelegateCommand<PhotoItem>(DeletePhoto, x => !AlreadyHandlingTap).ObservesProperty(() => AlreadyHandlingTap));

        private async void TakePhoto()
        {
            try
            {
                AlreadyHandlingTap = true;
                // The title comes from TitleWithoutSpaces and stays null if that parameter was
                // never sent.
                var fileName = _serviceType == ServiceType.Incident
                    ? _filenameGenerationService.GetIncidentPhotoFilename(_titleWithoutSpaces)
                    : _filenameGenerationService.GetTourLocationPhotoFilename(_titleWithoutSpaces);
                // Only the path from the returned pair is used, and a null or empty path adds
                // nothing to the list.
                var (photoPath, _) = await _mediaService.TakePhoto(_cameraOptionsService.GetPhotosSettings(fileName), PhotoDirectory);
                if (!string.IsNullOrEmpty(photoPath))
                {
                    Photos.Add(new PhotoItem { PhotoPath = photoPath });
                }
            }
            finally
            {
                AlreadyHandlingTap = false;
            }
        }

        /// <summary>
        /// The editor saves over the same file, so the item keeps its path.
        /// </summary>
        private async void EditPhoto(PhotoItem photo)
        {
            // The placeholder item has an empty path, so tapping it does not open the editor.
            if (string.IsNullOrEmpty(photo?.PhotoPath))
            {
                return;
            }

            AlreadyHandlingTap = true;
            var parameters = new NavigationParameters
            {
                { "EditPhoto", photo.PhotoPath },
                { "PhotoDirectory", (Path.GetFileName(photo.PhotoPath), PhotoDirectory) }
            };
            await _navigationService.NavigateAsync("EditPhotoPage", parameters);
            AlreadyHandlingTap = false;
        }

        /// <summary>
        /// The photo leaves the collection and its file is deleted; the placeholder stays.
        /// </summary>
        private void DeletePhoto(PhotoItem photo)
        {
            if (string.IsNullOrEmpty(photo?.PhotoPath))
            {
                return;
            }

            // The item leaves the list before its file is deleted. File.Delete does not throw when
            // the file is already gone.
            Photos.Remove(photo);
            File.Delete(photo.PhotoPath);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Added on every departure, including to the editor, so whichever page comes next can
            // read the current list.
            parameters.Add("photos", Photos);
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The checkpoint pages that open this one show the loading indicator as they leave.
            _activityIndicatorService.ShowLoading(false);

            // Each key is optional. A missing key keeps the current value, so an arrival without
            // these keys keeps the photos, title and service type already held.
            if (parameters.ContainsKey("photos"))
            {
                Photos = parameters.GetValue<ObservableCollection<PhotoItem>>("photos");
            }

            if (parameters.ContainsKey("TitleWithoutSpaces"))
            {
                _titleWithoutSpaces = parameters.GetValue<string>("TitleWithoutSpaces");
            }

            if (parameters.ContainsKey("SERVICE_TYPE"))
            {
                _serviceType = parameters.GetValue<ServiceType>("SERVICE_TYPE");
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
