using System;

namespace Galbera.ServicingPortal.Mobile.Core.Exceptions
{
    /// <summary>
    /// Thrown by EncryptionService when a key hash comes back with the wrong length.
    /// </summary>
    public class CustomSAException : Exception
    {
        public CustomSAException(string message) : base(message)
        {
        }
    }
}
