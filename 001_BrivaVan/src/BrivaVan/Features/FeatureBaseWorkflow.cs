/*
 * Runs a caller-supplied async operation behind an optional connectivity check, and turns failures
 * into an OperationResult instead of letting them escape. It also forwards raw request data to the
 * REST service as a POST. When the check is on and the webservice is unreachable, the operation is
 * never called and the result carries code 715 with the translated offline text. Any exception
 * thrown by the operation becomes code 999.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Services.Webservice;

namespace BrivaVan.Features
{
	public class FeatureBaseWorkflow : IFeatureBaseWorkflow
	{
		private readonly IRestService _restService;
		private readonly INetworkManager _networkManager;
		private readonly ILoggingService _loggingService;
		private readonly ITranslator _translator;

		public FeatureBaseWorkflow(IRestService restService,
			INetworkManager networkManager, ILoggingService loggingService,
			ITranslator translator)
		{
			_restService = restService;
			_networkManager = networkManager;
			_loggingService = loggingService;
			_translator = translator;
		}

		public async Task<OperationResult> RunNonUiWorkflow(Func<Task<OperationResult>> workflowFuncToRun, bool checkCanAccesWeb = true)
		{
			OperationDetail operationDetail = null;
			
			try
			{
				if (checkCanAccesWeb && !_networkManager.CanAccessWebservice(false))
				{
					operationDetail = new OperationDetail(715, _translator.GetValue("YouAreOffline"));
				}
				else
				{
					// On success the operation's own result is returned unchanged, so its codes
					// pass straight to the caller.
					return await workflowFuncToRun().ConfigureAwait(false);
				}
			}
			catch (OperationCanceledException ex)
			{
				_loggingService.Warn($"Operation canceled exception occured when running NonUiWorkflow: {ex.Message}");
				// Cancellation is caught before the general handler because it is more specific;
				// it is logged without a stack trace but still maps to the same 999 code.
				operationDetail = new OperationDetail(999, ex);
            }
			catch (Exception ex)
			{
				_loggingService.Warn($"Exception occured when running NonUiWorkflow: {ex.Message}");
				_loggingService.Debug($"Exception occured when running NonUiWorkflow: {ex.StackTrace}");
				operationDetail = new OperationDetail(999, ex);
			}

			return new OperationResult(string.Empty, operationDetail);
		}

		public async Task<OperationResult> SendRequestToBackEnd(string requestData, string requestPath)
		{
			return await _restService.SendRequestToBackEnd(requestData, requestPath, HttpMethod.Post).ConfigureAwait(false);
		}
	}
}
