/*
 * Lets the user capture an employee code, either from an NFC tag event or from a QR scan delivered
 * as a messaging-center message, and submit it with a PIN as an EmployeeRfidModel through the
 * feature workflow. NFC tags are handled only between OnNavigatedTo and OnNavigatedFrom, which
 * attach and detach the handler. Both commands share the AlreadyHandlingTap flag: each sets it
 * while running, and both observe it, so neither can start while the other is busy. Submission
 * checks the PIN, then the code, clears both inputs on success and keeps them after an error.
 */
using System;
using Plugin.Permissions.Abstractions;
using Prism.Mvvm;
using Prism.Navigation;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using Unity;
using Xamarin.Forms;
using Prism.Commands;
using BrivaVan.Features;
using BrivaVan.Models.WebService;

namespace BrivaVan.ViewModels
{
    public class EmployeePageViewModel : BindableBase, INavigationAware
    {
        private readonly IScannerService _scannerService;
        private readonly IPermissionHelper _permissionHelper;
        private readonly IMessagingCenter _messagingCenter;
        private readonly INfcScannerService _nfcScannerService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly ILoggingService _loggingService;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IFeatureBaseWorkflow _featureBaseWorkflow;
        private readonly IAppConfigWorkflow _appConfigWorkflow;
        private readonly IApplicationProperties _applicationProperties;
        private readonly IActivityIndicatorService _activityIndicatorService;
        
        /// <summary>
        /// Shared busy flag for ScanQR and ConfirmEmployeeRfid; both commands' CanExecute reads it,
        /// so setting it true disables them together.
        /// </summary>
        private bool _alreadyHandlingTap;
        private bool _nfcButtonVisibility;
        private bool _pinErrorVisibility;
        private string _employeeCode;
        private string _pinCode;

        private DelegateCommand _scanQRCommand;
        private DelegateCommand _confirmButtonTappedCommand;

        /// <summary>
        /// Constructor selected by Unity; because it takes no INfcScannerService, it looks the NFC
        /// service up in the Xamarin.Forms DependencyService instead of the container.
        /// </summary>
        [InjectionConstructor]
        public EmployeePageViewModel(ILoggingService loggingService, ITranslator translator, IAlertService alertService, 
            IXamarinFormsDeviceWrapper device, IMessagingCenter messagingCenter, IPermissionHelper permissionHelper,
            IScannerService scannerService, IFeatureBaseWorkflow featureBaseWorkflow, IAppConfigWorkflow appConfigWorkflow,
            IApplicationProperties applicationProperties, IActivityIndicatorService activityIndicatorService)
        {
            _loggingService = loggingService;
            _translator = translator;
            _alertService = alertService;
            _device = device;
            _nfcScannerService = DependencyService.Get<INfcScannerService>();
            _messagingCenter = messagingCenter;
            _permissionHelper = permissionHelper;
            _scannerService = scannerService;
            _featureBaseWorkflow = featureBaseWorkflow;
            _appConfigWorkflow = appConfigWorkflow;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
        }

        /// <summary>
        /// Same wiring, but the NFC service is supplied by the caller instead of being looked up;
        /// Unity does not choose this overload because the other one carries InjectionConstructor.
        /// </summary>
        public EmployeePageViewModel(ILoggingService loggingService, ITranslator translator, IAlertService alertService,
            IXamarinFormsDeviceWrapper device, IMessagingCenter messagingCenter, IPermissionHelper permissionHelper,
            IScannerService scannerService, IFeatureBaseWorkflow featureBaseWorkflow, IAppConfigWorkflow appConfigWorkflow,
            IApplicationProperties applicationProperties, INfcScannerService nfcScannerService, IActivityIndicatorService activityIndicatorService)
        {
            _loggingService = loggingService;
            _translator = translator;
            _alertService = alertService;
            _device = device;
            _nfcScannerService = nfcScannerService;
            _messagingCenter = messagingCenter;
            _permissionHelper = permissionHelper;
            _scannerService = scannerService;
            _featureBaseWorkflow = featureBaseWorkflow;
            _appConfigWorkflow = appConfigWorkflow;
            _applicationProperties = applicationProperties;
            _activityIndicatorService = activityIndicatorService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Pairs with the attach in OnNavigatedTo, so repeated visits do not stack handlers and
            // tags read while the page is away are not applied.
            _nfcScannerService.NewTag -= HandleNewTag;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _nfcScannerService.NewTag += HandleNewTag;
            // The NFC button shows only on iOS with NFC available; on Android and other platforms
            // it stays hidden.
            NfcButtonVisibility = _device.RuntimePlatform == _device.iOS && _nfcScannerService.IsAvailable;
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Goes through SetProperty so PropertyChanged fires, which ObservesProperty needs in order
        /// to re-evaluate both commands' CanExecute.
        /// </summary>
        private bool AlreadyHandlingTap
        {
            get => _alreadyHandlingTap;
            set => SetProperty(ref _alreadyHandlingTap, value);
        }

        public bool NfcButtonVisibility
        {
            get => _nfcButtonVisibility;
            set => SetProperty(ref _nfcButtonVisibility, value);
        }

        public bool PinErrorVisibility
        {
            get => _pinErrorVisibility;
            set => SetProperty(ref _pinErrorVisibility, value);
        }

        public bool NfcSwipeTextIsVisible
        {
            // && binds tighter than ||: true on Android whatever IsAvailable says, true on iOS
            // only when IsAvailable, false on any other platform.
            get => _device.RuntimePlatform == _device.Android ||
                   _device.RuntimePlatform == _device.iOS && _nfcScannerService.IsAvailable;
        }

        public string NfcSwipePrompt => _device.RuntimePlatform == _device.iOS
            ? _translator.GetValue("NfcSwipePromptiOS")
            : _translator.GetValue("NfcSwipePromptAndroid");

        public void HandleNewTag(object sender, NfcTag nfcTag)
        {
            HandleQRCodeOrTag(nfcTag.scannedCode, TagType.Nfc, nfcTag.IsReadFromSerialId);
        }

        /// <summary>
        /// async void, so an exception not caught here would surface on the synchronization
        /// context; the catch logs it instead. The scanned value replaces any code already entered
        /// before the success alert is shown.
        /// </summary>
        private async void HandleQRCodeOrTag(string scannedCode, TagType tagType, bool isReadFromSerialId = false)
        {
            try
            {
                EmployeeCode = scannedCode;
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("ScanSuccess"));
            }
            catch (Exception exception)
            {
                _loggingService.Debug("exception thrown when scanning NFC tag. " + exception.Message);
            }
        }

        public string EmployeeCode
        {
            get => _employeeCode;
            set => SetProperty(ref _employeeCode, value);
        }

        public string PinCode
        {
            get => _pinCode;
            set => SetProperty(ref _pinCode, value);
        }

        private bool IsPinCodeInputValid()
        {
            // Null and empty fail, while a whitespace-only PIN passes; a failure also turns on the
            // PIN error indicator and shows alert 620.
            if (string.IsNullOrEmpty(PinCode))
            {
                PinErrorVisibility = true;
                _alertService.DisplayAlertForCode(620);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Created once on first access; ObservesProperty re-queries CanExecute whenever
        /// AlreadyHandlingTap changes.
        /// </summary>
        public DelegateCommand ScanQRCommand => _scanQRCommand ??= new DelegateCommand(ScanQR, () => !AlreadyHandlingTap)
            .ObservesProperty(() => AlreadyHandlingTap);

        private async void ScanQR()
        {
            try
            {
                // Set before the permission check so taps during the permission prompt or the scan
                // are ignored.
                AlreadyHandlingTap = true;

                if (await _permissionHelper.IsPermissionGranted(Permission.Camera))
                {
                    // The code is not taken from Scan's result; it is taken from a "tagCode"
                    // message, which SetQRCodeFromScanner subscribes to once Scan has completed.
                    await _scannerService.Scan();
                    SetQRCodeFromScanner();
                }
                else
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("EnableCameraPermission"));
                }
            }
            finally
            {
                // Runs even if the permission check or the scan throws, so the commands are
                // re-enabled.
                AlreadyHandlingTap = false;
            }
        }

        public DelegateCommand ConfirmButtonTappedCommand =>
            _confirmButtonTappedCommand ??= new DelegateCommand(ConfirmEmployeeRfid, () => !AlreadyHandlingTap)
                .ObservesProperty(() => AlreadyHandlingTap);

        private async void ConfirmEmployeeRfid()
        {
            try
            {
                AlreadyHandlingTap = true;
                // The loader is shown before validation, so the early returns rely on the finally
                // block to hide it again.
                _activityIndicatorService.ShowLoading(true);
                // Short-circuit: with an empty PIN only the PIN alert appears and the code is not
                // checked. IsEmployeeCodeEmpty returns true when a code is present, so its
                // negation stops here on a missing code.
                if (!IsPinCodeInputValid() || !IsEmployeeCodeEmpty())
                {
                    return;
                }
                var employeeRfidModel = CreateEmployeeRfidModel();

                var taskResult = await _featureBaseWorkflow.RunNonUiWorkflow(
                    () => _appConfigWorkflow.ManagerAppEmployeeRfidWorkflow(employeeRfidModel), true);

                // On error both inputs are kept so the user can retry with the same values.
                if (taskResult.OperationDetail.IsError)
                {
                    await _alertService.DisplayAlertWithTitle(_translator.GetValue("TryAgain"));
                    return;
                }

                // Inputs are cleared only after a successful submission.
                PinCode = string.Empty;
                EmployeeCode = string.Empty;
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("SuccessfullySubmitted"));
            }
            finally
            {
                // Also runs after the early returns above, so the busy flag and loader are always
                // reset.
                AlreadyHandlingTap = false;
                _activityIndicatorService.ShowLoading(false);
            }
        }

        /// <summary>
        /// Returns false and shows an alert when EmployeeCode is null or empty, and true otherwise.
        /// </summary>
        private bool IsEmployeeCodeEmpty()
        {
            if (string.IsNullOrEmpty(EmployeeCode))
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("EmployeeCodeEmpty"));
                return false;
            }
            return true;
        }
        
        private EmployeeRfidModel CreateEmployeeRfidModel()
        {
            // The token is read from application properties under "ManagerUserAuthToken", falling
            // back to an empty string when absent; the cast expects a stored string.
            return new EmployeeRfidModel
            {
                pin = PinCode, rfid = EmployeeCode,
                UserAuthToken = (string) _applicationProperties.GetValueForKeyWithDefault(
                    "ManagerUserAuthToken", string.Empty, true)
            };
        }
        
        private void SetQRCodeFromScanner()
        {
            // The handler unsubscribes before handling, so each subscription yields one
            // HandleQRCodeOrTag call and the next ScanQR subscribes afresh.
            _messagingCenter.Subscribe<string>(this, "tagCode", qRtagCode =>
            {
                _messagingCenter.Unsubscribe<string>(this, "tagCode");
                HandleQRCodeOrTag(qRtagCode, TagType.Qr);
            });
        }
    }
}
