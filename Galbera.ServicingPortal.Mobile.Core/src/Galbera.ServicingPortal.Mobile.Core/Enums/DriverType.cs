/*
 * Driver kinds whose Display attributes hold Strings.InsuredDriver and Strings.ExcludedDriver, so
 * their texts are fixed at compile time.
 */
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Constants;

namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum DriverType
    {
        /// <summary>Insured Driver</summary>
        [Display(Strings.InsuredDriver)]
        InsuredDriver,

        [Display(Strings.ExcludedDriver)]
        ExcludedDriver
    }
}
