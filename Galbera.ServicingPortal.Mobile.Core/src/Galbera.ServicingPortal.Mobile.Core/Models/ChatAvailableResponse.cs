/*
 * Holds a chat-availability result as plain settable properties: agent and business-hours flags, a
 * chat URL, wait time, status, messages, workgroup, service hours and unavailable reasons, with
 * the same properties as ChatAvailableResponseModel but no base type.
 */
using System.Collections.Generic;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ChatAvailableResponse
    {
        #region Public Properties
        public bool IsAgentAvailable { get; set; }
        public bool IsNormalBusinessHours { get; set; }
        public string Click2ChatURL { get; set; }
        public int EstimatedWaitTime { get; set; }
        public string Status { get; set; }
        public bool Successful { get; set; }
        public List<string> Messages { get; set; }
        public string Workgroup { get; set; }
        public List<ChatServiceHours> ServiceHours { get; set; }
        public List<string> UnavailableReasons { get; set; }
        #endregion
    }
}
