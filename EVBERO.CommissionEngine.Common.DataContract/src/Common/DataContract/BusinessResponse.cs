/*
 * Carries the outcome of a business operation: a ResponseCode, a success flag derived from it, a
 * text message, and optional result data and rule queries. Every constructor that takes a code
 * sets IsSuccess to true only for ResponseCode.Success. The exception constructor always records
 * Failed together with the exception's message.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract 
{
    public class BusinessResponse
    {
        public BusinessResponse()
        {
        }

        public BusinessResponse(ResponseCode code)
        {
            Code = code;
            IsSuccess = code == ResponseCode.Success;
            // Only Success, Failed and Invalid get a default message; any other code leaves
            // Message null.
            switch (code)
            {
                case ResponseCode.Success:
                    Message = "Process completed successfully.";
                    break;
                case ResponseCode.Failed:
                    Message = "Process failed.";
                    break;
                case ResponseCode.Invalid:
                    Message = "Invalid inputs.";
                    break;
                default:
                    break;
            }
        }

        public BusinessResponse(Exception ex)
        {
            IsSuccess = false;
            Code = ResponseCode.Failed;
            Message = string.Format("Process failed. An error has been occurred: \nMessage: {0}.", ex.Message);

        }

        public BusinessResponse(ResponseCode code, string message)
        {
            Code = code;
            IsSuccess = code == ResponseCode.Success;
            Message = message;
        }

        public ResponseCode Code { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public Object ResultData { get; set; }
        public List<string> RulesQueries { get; set; }
    }
}
