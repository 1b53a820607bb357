/*
 * NoPolicyNumberAttached is an alias, so both names share the value 0.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Exceptions
{
    public enum CustomB2CExceptionCode
    {
        PolicyNotFound,
        NoPolicyNumberAttached = PolicyNotFound
    }
}
