/*
 * Carries a form token and file locations, and takes its outcome from Response.
 */
using System;
using System.Collections.Generic;
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class FormsResponseData : IResponse
    {
        public Response Response { get; set; }
        public string FormToken { get; set; }

        /// <summary>
        /// This is a list of pairs rather than a dictionary, so it does not reject duplicate Guids.
        /// </summary>
        public List<KeyValuePair<Guid, string>> FileLocations { get; set; }

        public OperationDetail GetOperationDetail()
        {
            return Response.GetOperationDetail();
        }
    }
}
