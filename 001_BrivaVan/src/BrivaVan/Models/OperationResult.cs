/*
 * Wraps the result of a web request: the raw body, an OperationDetail and, optionally, a typed
 * response object. The four-argument constructor picks a response type from the request path and
 * deserialises the body with the supplied IJsonManager. It then replaces OperationDetail with the
 * detail the response reports. If deserialisation was skipped or gave null, a 998 Custom detail is
 * put in its place, and this also replaces an error detail that was passed in.
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Models.Briefing;
using BrivaVan.Models.SearchForWork;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Models
{
    public class OperationResult: IOperationResult
    {
        
        public OperationDetail OperationDetail { get; set; }

        public string RawContent { get; set; }

        /// <summary>
        /// Get-only, so it is set only by the constructors; it stays null unless the path-based or
        /// the prebuilt-response constructor is used.
        /// </summary>
        public IResponse ResponseObject { get; }

        /// <summary>
        /// Set only by the four-argument constructor; it stays null elsewhere.
        /// </summary>
        public string Path { get; }

        public NavigateToPage NavToPage { get; set; }

        public OperationResult(string rawContent, OperationDetail operationDetail)
        {
            OperationDetail = operationDetail;
            RawContent = rawContent;
        }

        /// <summary>
        /// Error-only result with an empty body and no response object.
        /// </summary>
        public OperationResult(OperationDetail operationDetail)
        {
            OperationDetail = operationDetail;
            RawContent = string.Empty;
        }

        public OperationResult(string rawContent, OperationDetail operationDetail, string path, IJsonManager jsonManager)
        {
            OperationDetail = operationDetail;
            RawContent = rawContent;
            // Path must be assigned before deserialising, because the default branch reads the
            // Path property, not the path parameter.
            Path = path;
            ResponseObject = DeserialiseToReponseObject(path, jsonManager);
            // Runs after deserialisation so the detail comes from the parsed response; with no
            // response, the 998 fallback applies.
            ValidateResponseObject();
        }

        /// <summary>
        /// Takes an already-built response as is; RawContent and Path are left unset, and the
        /// supplied detail is kept without validation.
        /// </summary>
        public OperationResult(OperationDetail operationDetail, IResponse response)
        {
            OperationDetail = operationDetail;
            ResponseObject = response;
        }

        private void ValidateResponseObject()
        {
            // Null-conditional, so a missing response yields a null detail here, which the next
            // check replaces.
            OperationDetail = ResponseObject?.GetOperationDetail();
            if (OperationDetail == null)
                OperationDetail = new OperationDetail(998, "Response Object Operation Detail Null", ErrorSource.Custom, "");
        }

        private IResponse DeserialiseToReponseObject(string path, IJsonManager jsonManager)
        {
            // An incoming error or an empty body skips parsing entirely and returns null.
            if (OperationDetail.IsError || string.IsNullOrEmpty(RawContent)) {
                return null;
            }
            IResponse responseObject = null;
            // Exact paths are matched first. The token paths match exactly only when nothing
            // follows databaseid=; with an id appended, they fall to the prefix tests in the
            // default branch.
            switch (path)
            {
                case "/employeeapp/1.0/config":
                    responseObject = jsonManager.DeserializeFromJson<ConfigResponseData>(RawContent);
                    break;
                case "/clockin/1.0/incidenttoken?databaseid=":
                case "/clockin/1.0/tourtoken?databaseid=":
                    responseObject = jsonManager.DeserializeFromJson<TokenResponseData>(RawContent);
                    break;
                // A case label needs a compile-time constant, so Constants.OAuthUrl has to remain
                // a const for this switch to compile.
                case Constants.OAuthUrl:
                    responseObject = jsonManager.DeserializeFromJson<OAuthResponseData>(RawContent);
                    break;
                case "/clockin/1.0/login":
                case "/clockin/1.0/punch":
                    responseObject = jsonManager.DeserializeFromJson<PunchResponseData>(RawContent);
                    break;
                case "/clockin/1.0/register":
                    responseObject = jsonManager.DeserializeFromJson<RegisterDeviceResponseData>(RawContent);
                    break;
                default:
                    // The prefix tests run in order, and the first match picks the type. The later
                    // prefixes have no leading slash, so they match only paths written in that
                    // form.
                    if (Path.StartsWith("/clockin/1.0/incidenttoken?databaseid=") || Path.StartsWith("/clockin/1.0/tourtoken?databaseid="))
                    {
                        responseObject = jsonManager.DeserializeFromJson<TokenResponseData>(RawContent);
                    }
                    else if (Path.StartsWith("/managerapp/1.0/login"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<UserAuthTokenResponse>(RawContent);
                    }
                    else if (Path.StartsWith("/managerapp/1.0/sitedetails"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<SiteDetailsResponseData>(RawContent);
                    }
                    else if (Path.StartsWith("/employeeapp/1.0/form"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<FormsResponseData>(RawContent);
                    }
                    else if (Path.StartsWith("employeeapp/1.0/servicedelivery/dailyoccurrencebook"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<DailyOccurrenceBookResponseModel>(RawContent);
                    }
                    else if (Path.StartsWith("employeeapp/1.0/engagement/searchforwork"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<SearchForWorkResult>(RawContent);
                    }
                    else if (Path.StartsWith("employeeapp/1.0/engagement/requestwork"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<SaveResult>(RawContent);
                    }
                    else if (Path.StartsWith("employeeapp/1.0/engagement/config"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<PortalConfigResponseData>(RawContent);
                    }
                    else if (Path.StartsWith("employeeapp/1.0/engagement/authorizeportalcredentials"))
                    {
                        responseObject = jsonManager.DeserializeFromJson<PortalLoginResult>(RawContent);
                    }
                   
                    else
                    {
                        // Paths that match no rule are parsed as the general Response type.
                        responseObject = jsonManager.DeserializeFromJson<Response>(RawContent);
                    }

                    break;
            }

            return responseObject;
        }
        
    }
}
