/*
 * Carries the outcome of an operation: an error code, a message, extra info, an optional exception
 * and a source category. Any code above zero counts as an error. ErrorRaisedBy derives the source
 * from the code and writes it back into ErrorSource, so calling it changes what later calls
 * return.
 */
using System;
using BrivaVan.Settings;

namespace BrivaVan.Models
{
    public class OperationDetail
    {
        public string ErrorMsg { get; set; } = string.Empty;

        public string ExtraInfo { get; set; } = string.Empty;

        /// <summary>
        /// Private, so only the constructors and ErrorRaisedBy set it, and ErrorRaisedBy is the
        /// only way to read it from outside.
        /// </summary>
        ErrorSource ErrorSource { get; set; } = ErrorSource.App;

        public OperationDetail()
        {
        }

        public RequestType RequestType { get; set; }

        public OperationDetail(int errorCode, string errorMsg, string extraInfo = "")
        {
            ErrorCode = errorCode;
            ErrorMsg = errorMsg;
            ExtraInfo = extraInfo;
        }

        public OperationDetail(int errorCode, string errorMsg, ErrorSource errorSource, string extraInfo = "")
        {
            ErrorCode = errorCode;
            ErrorMsg = errorMsg;
            ErrorSource = errorSource;
            ExtraInfo = extraInfo;
        }
        
        /// <summary>
        /// ex is read at once for Message and StackTrace, so it must not be null; its stack trace
        /// is used as extra info only when extraInfo is null or empty.
        /// </summary>
        public OperationDetail(int errorCode, Exception ex, string extraInfo = "")
        {
            ErrorCode = errorCode;
            Exception = ex;
            ErrorMsg = ex.Message;
            ExtraInfo = string.IsNullOrEmpty(extraInfo) ? ex.StackTrace : extraInfo;
        }

        public OperationDetail(int errorCode, ErrorSource errorSource)
        {
            ErrorCode = errorCode;
            ErrorSource = errorSource;
        }
        
        public OperationDetail(int errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// Zero and negative codes both count as success.
        /// </summary>
        public bool IsError => ErrorCode > 0;

        public ErrorSource ErrorRaisedBy()
        {
            if (IsError)
            {
                // An explicit Notset becomes Custom before the ranges are checked.
                if (ErrorSource == ErrorSource.Notset)
                {
                    ErrorSource = ErrorSource.Custom;
                    return ErrorSource;
                }
                // Codes from 1 to 250 become JsonResponse, 600 to 800 become App, 999 becomes
                // SystemException, and 988 to 998 or above 999 become Custom. Codes from 251 to
                // 599 and from 801 to 987 keep the current source, which is App by default. For
                // example, 700 gives App, 998 gives Custom, and 500 keeps whatever the constructor
                // set.
                if (ErrorCode <= 250)
                {
                    ErrorSource = ErrorSource.JsonResponse;
                }
                else if (ErrorCode >= 600 && ErrorCode <= 800)
                {
                    ErrorSource = ErrorSource.App;
                }
                else if (ErrorCode == 999)
                {
                    ErrorSource = ErrorSource.SystemException;
                }
                else if (ErrorCode >= 988)
                {
                    ErrorSource = ErrorSource.Custom;
                }
            }
            return ErrorSource;
        }
    }
}
