/*
 * Identifies a policy to unlink from a user account by account key, policy source and number.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
   [Serializable]
   public class PolicyUnlinkRequest
    {
        public string UserAccountKey { get; set; }

        public string PolicySource { get; set; }

        public string PolicyNumber { get; set; }
    }
}
