/*
 * Loads a form's content through the form retriever and turns failed load states into messages for
 * the user. LoadForm populates the form. On NotInCache or UnexpectedError it fetches the form for
 * the current language and tries again, with at most two fetches. IsFormLoadOkay both tests a
 * state and shows the matching toast or alert, so each call on a failure may show a message.
 * ShowLoadFormsFailureAlerts uses it to report each distinct state in a list once.
 */
using Plugin.Multilingual;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FormRetriever = BrivaVan.Features.Form.FormRetriever;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Interfaces;

namespace BrivaVan.Features.Form
{
    public class LoadFormWorkflow : ILoadFormWorkflow
    {
        private readonly IFormRetriever _formSchemaRetriever;
        private readonly ILoggingService _loggingService;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IAlertService _alertService;
        private readonly ITranslator _translator;
        private readonly INetworkManager _networkManager;

        public LoadFormWorkflow(IFormRetriever formSchemaRetriever, ILoggingService loggingService, IActivityIndicatorService activityIndicatorService,
            IAlertService alertService, ITranslator translator, INetworkManager networkManager)
        {
            _formSchemaRetriever = formSchemaRetriever;
            _loggingService = loggingService;
            _activityIndicatorService = activityIndicatorService;
            _alertService = alertService;
            _translator = translator;
            _networkManager = networkManager;
        }

        public void ShowLoadFormsFailureAlerts(IList<FormItem> formItems)
        {
            // Holds the states already reported, so five forms that all failed with NotInCache
            // give a single message. LoadOk states are recorded too but show nothing.
            var loadStates = new List<FormRetriever.FormLoadState>();

            foreach (var form in formItems)
            {
                var formLoadState = form.LoadState;

                if (!loadStates.Contains(formLoadState))
                {
                    loadStates.Add(formLoadState);
                    // Show alert
                    IsFormLoadOkay(form.LoadState);
                }
            }
        }

        public async Task<FormRetriever.FormLoadState> LoadForm(FormItem form, bool deepPopulation = false)
        {
            bool formDataNotAvailable = false;
            int numRetries = 0;
            const int numRetriesMax = 2;
            var result = FormRetriever.FormLoadState.LoadOk;
            do
            {
                result = _formSchemaRetriever.PopulateForm(form, deepPopulation);

                // This call can show an alert as well as returning a result, so a failed attempt
                // may show a message before it is retried.
                if (!IsFormLoadOkay(result))
                {
                    // Try to reload cache
                    if (result == FormRetriever.FormLoadState.NotInCache ||
                        result == FormRetriever.FormLoadState.UnexpectedError)
                    {
                        string languageCode = GetLanguageCode();
                        (_, _, result) = await _formSchemaRetriever.RetrieveFormItemsForUserContext(
                            languageCode, new List<FormItem>{ form })
                            .ConfigureAwait(true);

                        formDataNotAvailable = true;
                        numRetries++;
                    }
                    else
                    {
                        // Other failures, such as SchemaNotSupported, end the loop after one
                        // attempt and are returned as they are.
                        formDataNotAvailable = false;
                    }
                }
                else
                {
                    formDataNotAvailable = false;
                    numRetries = numRetriesMax;
                }
            } while (formDataNotAvailable && numRetries < numRetriesMax);

            return result;
        }

        public bool IsFormLoadOkay(FormRetriever.FormLoadState loadState)
        {
            var isOkay = loadState == FormRetriever.FormLoadState.LoadOk;

            if (isOkay) return isOkay;

            if (loadState == FormRetriever.FormLoadState.NotInCache)
            {
                // The toast asking for a connection appears only when the web service cannot be
                // reached; NotInCache while online shows nothing.
                if (!_networkManager.CanAccessWebservice(true))
                {
                    _alertService.DisplayToast(_translator.GetValue("HaveInternetConnectionForForm"), 6000);
                }
            }
            else if (loadState == FormRetriever.FormLoadState.SchemaNotSupported)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("UpgradeApp"), _translator.GetValue("UnsupportedForm"));
            }
            else if (loadState == FormRetriever.FormLoadState.UnexpectedError)
            {
                _alertService.DisplayAlertWithTitle(_translator.GetValue("UpgradeApp"), _translator.GetValue("UnexpectedError"));
            }

            return isOkay;
        }

        public string GetLanguageCode()
        {
            string languageCode = string.Empty;
            try
            {
                // Either null-conditional step may yield null, so callers can get null, or an
                // empty string when the platform throws NotImplementedException.
                languageCode = CrossMultilingual.Current?.CurrentCultureInfo?.TwoLetterISOLanguageName;
            }
            catch (NotImplementedException exc)
            {
                _loggingService?.Error("CrossMultilingual Not Implemented : " + exc.Message);
            }
            return languageCode;
        }
    }
}
