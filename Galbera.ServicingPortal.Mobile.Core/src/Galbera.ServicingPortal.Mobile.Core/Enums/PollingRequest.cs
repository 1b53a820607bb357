/*
 * A long-backed enum with explicit values 0 through 8; None is 0, the default for an unset field.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum PollingRequest : long
    {
        None = 0,
        ContactDetails = 1,
        VehicleDetails = 2,
        DriverDetails = 3,
        PolicyCoverages = 4,
        VehicleCoverages = 5,
        AddressDetails = 6,
        GaragingAddressDetails = 7,
        PolicyDetail = 8,
    }
}
