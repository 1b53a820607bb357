/*
 * Implements ILogger with a constructor and three methods whose bodies are all empty, so every log
 * and exception call returns without recording anything. The caller-info attributes still fill in
 * member, file and line at each call site.
 */
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Runtime.CompilerServices;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Loggers
{
    public class Logger : ILogger
    {
        public Logger()
        {
        }

        public void Log(string message, Dictionary<string, string> parameters = null)
        {
        }

        public void Log(object message)
        {
        }

        public void LogException(System.Exception exception, string message = "", Dictionary<string, string> parameters = null, [CallerMemberName] string memberName = "", [CallerFilePath] string fileName = "", [CallerLineNumber] int lineNumber = 0)
        {
        }
    }
}
