/*
 * Logging for messages, objects and exceptions, with optional string key/value parameters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Loggers
{
    public interface ILogger
    {
        void Log(string message, Dictionary<string, string> parameters = null);

        void Log(object message);

        /// <summary>
        /// When omitted, memberName, fileName and lineNumber are filled in by the compiler from
        /// each call site.
        /// </summary>
        void LogException(
            Exception exception,
            string message = "",
            Dictionary<string, string> parameters = null,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string fileName = "",
            [CallerLineNumber] int lineNumber = 0);
    }
}
