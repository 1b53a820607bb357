/*
 * Describes one chat service window, with the day and its start and end times kept as unparsed
 * strings.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ChatServiceHours
    {
        public bool IsHoliday { get; set; }
        public string DayOfWeek { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
