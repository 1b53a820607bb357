/*
 * Declares a polling contract with an asynchronous Start, a synchronous Stop, and a method that
 * marks a request for polling.
 */
using Galbera.ServicingPortal.Mobile.Core.Models;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.Services.PollingManager
{
    public interface IPollingManager
    {
        void MarkRequestForPolling(PollingRequest pollingRequest, string policySummeryId, string uniqueRequestId = "");

        Task Start();

        void Stop();
    }
}
