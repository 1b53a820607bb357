/*
 * Static UI helpers. One maps a card network name to a bundled icon image. The other inserts
 * dashes into a string of up to ten characters so it reads as a phone number. Both return a value
 * computed only from their argument and keep no shared state.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using Galbera.ServicingPortal.Mobile.Core.Constants;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Xamarin.Forms;
using Galbera.ServicingPortal.Mobile.Core.Models;
using System.Net.Http.Headers;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public static class CommonHelper
    {
        public static ImageSource GetCardIcon(string cardType)
        {
            // Any cardType not matched below, including null, returns this value, which is
            // converted implicitly from the empty string.
            ImageSource res = string.Empty;
            // Comparisons are exact and case-sensitive, so "visa" gets no icon.
            if (cardType == "Visa")
                res = ImageSource.FromFile("icon_visa_card");
            else if (cardType == "MasterCard")
                res = ImageSource.FromFile("icon_master_card");
            else if (cardType == "NYCE")
                res = ImageSource.FromFile("icon_nyce_card");
            else if (cardType == "Star")
                res = ImageSource.FromFile("icon_star_card");
            else if (cardType == "Pulse")
                res = ImageSource.FromFile("icon_pulse_card");
            else if (cardType == "Discover")
                res = ImageSource.FromFile("icon_discover_card");

            return res;
        }

        public static string FormatAsPhoneNumber(string phoneNumber)
        {
            if (phoneNumber == null)
            {
                throw new ArgumentNullException(nameof(phoneNumber));
            }
            // Inputs over ten characters are rejected. Shorter ones are split by position only,
            // and the characters are not checked as digits.
            if (phoneNumber.Length > 10)
            {
                throw new ArgumentOutOfRangeException(nameof(phoneNumber));
            }
    
            var sb = new StringBuilder();

            var currentIndex = 0;
            var remainingLength = phoneNumber.Length;

            // Only the characters beyond seven become the leading group. For example, "5551234567"
            // writes "555-" and leaves "1234567".
            if (remainingLength > 7)
            {
                var areaCodeEndIndex = remainingLength - 7;
                sb.Append(phoneNumber.Substring(currentIndex, areaCodeEndIndex)).Append("-");

                currentIndex += areaCodeEndIndex;
                remainingLength -= areaCodeEndIndex;
            }
    
            // The characters beyond four then form the middle group: "1234567" gives "123-" and
            // then "4567", so the full result is "555-123-4567". Four or fewer characters come
            // back unchanged.
            if (remainingLength > 4)
            {
                var prefixEndIndex = remainingLength - 4;
                sb.Append(phoneNumber.Substring(currentIndex, prefixEndIndex)).Append("-");

                currentIndex += prefixEndIndex;
            }
    
            sb.Append(phoneNumber.Substring(currentIndex));

            return sb.ToString();
        }
    }
}
