using System;

namespace Galbera.ServicingPortal.Mobile.Core.Exceptions
{
    public class CustomB2CException : Exception
    {
        /// <summary>
        /// Callers can branch on Code instead of parsing the message.
        /// </summary>
        public CustomB2CExceptionCode Code { get; }

        public CustomB2CException(string message, CustomB2CExceptionCode code) : base(message)
        {
            Code = code;
        }
    }
}
