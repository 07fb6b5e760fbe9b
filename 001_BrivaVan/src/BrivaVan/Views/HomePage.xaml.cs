/*
 * Home screen code-behind that shows the configured logo, drops the toolbar when only one language
 * exists, and makes the back button close the app. Until a check succeeds, each appearance starts
 * a background check for a newer app configuration. Starting a new check cancels the token of any
 * check still running, so the older result is dropped. A successful check rebuilds the resource
 * dictionary and sets a static flag that stops further checks for the rest of the process.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Unity;
using BrivaVan.CustomControls;
using BrivaVan.Interfaces;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class HomePage : CustomContentPage
	{
		/// <summary>
		/// Static, so it is shared by every HomePage instance; once true, OnAppearing no longer
		/// starts a config check.
		/// </summary>
		public static bool NewConfigFileCheckDone;
		private readonly IOperatingSystemMethods _operatingSystemMethods;
		private readonly IConfigurationManager _configurationManager;
		private readonly IApplicationProperties _applicationProperties;
		private readonly IResourceDictionaryCreator _resourceDictionaryCreator;
		private readonly INetworkManager _networkManager;
		private readonly ILoggingService _loggingService;
		private readonly IAppConfigWorkflow _appConfigWorkflow;

		/// <summary>
		/// Replaced on each UpdateConfig call, so only the newest check can apply its result.
		/// </summary>
		private CancellationTokenSource cts;

		public HomePage(
			IOperatingSystemMethods operatingSystemMethods,
			IApplicationProperties applicationProperties,
			IConfigurationManager configurationManager,
			IResourceDictionaryCreator resourceDictionaryCreator,
			INetworkManager networkManager,
			ILoggingService loggingService,
			IAppConfigWorkflow appConfigWorkflow)
		{
			InitializeComponent();
			_operatingSystemMethods = operatingSystemMethods;
			_applicationProperties = applicationProperties;
			_resourceDictionaryCreator = resourceDictionaryCreator;
			_networkManager = networkManager;
			_loggingService = loggingService;
			_configurationManager = configurationManager;
			_appConfigWorkflow = appConfigWorkflow;
			LogoImage.Source = configurationManager.LogoImageSource;
			// With a single language there is nothing to pick, so the toolbar entries are removed.
			if (configurationManager.Config.Languages.Count == 1)
			{
				ToolbarItems.Clear();
			}

			NavigationPage.SetHasBackButton(this, false);
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			((HomePageViewModel) BindingContext).toolBarPickeriOS = ToolbarPicker;
		}

		protected override bool OnBackButtonPressed()
		{
			_operatingSystemMethods.CloseApp();
			return base.OnBackButtonPressed();
		}

		private async Task UpdateConfig()
		{
			try
			{
				// Runtime check for new Config file
				if (cts != null && !cts.IsCancellationRequested)
				{
					cts.Cancel();
				}

				cts = new CancellationTokenSource();
				var ct = cts.Token;
				var (canceled, appConfigUpdated) = await CheckForNewConfigfileDuringEveryLaunchAsync(ct);
				if (canceled)
				{
					return;
				}

				if (appConfigUpdated)
				{
					// This await has no ConfigureAwait(false), so the rebuild runs back on the
					// captured context.
					_resourceDictionaryCreator.SetResourceDictionary();
					NewConfigFileCheckDone = true;
				}
			}
			catch (OperationCanceledException e)
			{
				_loggingService.Warn($"Operation canceled exception in Update Config: {e.Message}");
				_loggingService.Debug($"Operation canceled exception in Update Config: {e.StackTrace}");
			}
			catch (Exception e)
			{
				_loggingService.Warn($"Exception in App Registration Tapped Workflow: {e.Message}");
				_loggingService.Debug($"Exception in App Registration Tapped Workflow: {e.StackTrace}");
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (!(NewConfigFileCheckDone))
			{
				// Not awaited, so OnAppearing returns at once; UpdateConfig catches its own
				// exceptions.
				UpdateConfig();
			}
			
		}

		/// <summary>
		/// ct is only read at the end and is not passed to GetCustomConfig, so cancelling marks a
		/// result as stale without stopping the work. If GetCustomConfig throws, the exception is
		/// logged and appConfigUpdated stays false.
		/// </summary>
		private async Task<(bool Canceled, bool appConfigUpdated)> CheckForNewConfigfileDuringEveryLaunchAsync(CancellationToken ct)
		{
			var appConfigUpdated = false;
			try{
				// if we don't have an internet connection or the server is unreachable return immediately
				var networkAvailable = _networkManager.CanAccessWebservice(false);
				// Offline returns not updated, so the static flag stays false and the next
				// appearance tries again.
				if (!networkAvailable)
				{
					return (Canceled: false, appConfigUpdated: false);
				}

				if (_applicationProperties.ContainsKey("IsRegistered") && (bool) _applicationProperties.GetValueForKey("IsRegistered"))
				{
					appConfigUpdated = await _appConfigWorkflow.GetCustomConfig().ConfigureAwait(false);
				}

				appConfigUpdated = true;
			}
			catch (Exception e)
			{
				_loggingService.Warn($"Exception in Check for New Config Tapped Workflow: {e.Message}");
				_loggingService.Debug($"Exception in Check for New Config Tapped Workflow: {e.StackTrace}");
			}
			
			return (Canceled: ct.IsCancellationRequested, appConfigUpdated: appConfigUpdated);
		}
	}
}
