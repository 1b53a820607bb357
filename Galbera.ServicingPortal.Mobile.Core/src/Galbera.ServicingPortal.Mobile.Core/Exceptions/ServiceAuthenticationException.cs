using System;

namespace Galbera.ServicingPortal.Mobile.Core.Exceptions
{
    /// <summary>
    /// Carries only a message; no code or inner exception is attached.
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public ServiceAuthenticationException(string message) : base(message)
        {
        }
    }
}
