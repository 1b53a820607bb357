/*
 * Attaches a display name and an external id to a member. An empty externalId argument, which is
 * the default, becomes "field_empty", while null is kept as null.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public class DisplayAttribute : Attribute
    {
        public DisplayAttribute(string name, string externalId = "")
        {
            Name = name;
            ExternalId = externalId != "" ? externalId : "field_empty";
        }

        public string Name { get; set; }

        public string ExternalId { get; set; }
    }
}
