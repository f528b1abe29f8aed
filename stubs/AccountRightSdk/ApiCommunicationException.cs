// Stand-in for the MYOB AccountRight API SDK, which is not served here: the error a failed
// request throws, with the errors the server's JSON body listed.
using System;
using System.Collections.Generic;

namespace MYOB.AccountRight.SDK
{
    public class Error
    {
        public string Name { get; set; }
        public string Message { get; set; }
        public string AdditionalDetails { get; set; }
        public int ErrorCode { get; set; }
    }

    public class ApiCommunicationException : Exception
    {
        public IList<Error> Errors { get; private set; }

        public ApiCommunicationException(string message, Exception innerException, IList<Error> errors)
            : base(message, innerException)
        {
            Errors = errors ?? new List<Error>();
        }
    }
}
