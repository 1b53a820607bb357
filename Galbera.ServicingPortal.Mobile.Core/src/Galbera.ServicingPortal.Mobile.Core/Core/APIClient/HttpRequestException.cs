/*
 * Extends the framework HttpRequestException with the HTTP status code of the failed response. The
 * two shorter constructors chain into the three-argument one, passing null for the missing message
 * and inner exception, so every construction path sets HttpCode.
 */
using System;
using System.Net;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient
{
    public class HttpRequestException : System.Net.Http.HttpRequestException
    {
        /// <summary>
        ///     Status code from a response to an HTTP request.
        /// </summary>
        public HttpStatusCode HttpCode { get; }

        public HttpRequestException(HttpStatusCode code)
            : this(code, null, null)
        {
        }

        public HttpRequestException(HttpStatusCode code, string message)
            : this(code, message, null)
        {
        }

        public HttpRequestException(HttpStatusCode code, string message, Exception inner)
            : base(message, inner)
        {
            HttpCode = code;
        }

    }
}
