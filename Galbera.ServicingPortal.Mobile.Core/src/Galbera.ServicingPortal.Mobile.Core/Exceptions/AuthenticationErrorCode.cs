namespace Galbera.ServicingPortal.Mobile.Core.Exceptions
{
    public static class AuthenticationErrorCode
    {
        /// <summary>
        /// Has the same underlying value as PolicyNotFound, so a comparison against either name
        /// matches.
        /// </summary>
        public const CustomB2CExceptionCode NoAttachedAccount = CustomB2CExceptionCode.PolicyNotFound;
    }
}
