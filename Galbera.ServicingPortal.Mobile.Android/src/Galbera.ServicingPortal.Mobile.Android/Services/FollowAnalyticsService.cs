/*
 * Passes a user id to a static method of the Java class named in _members, using direct JNI calls.
 */
using Android.Runtime;
using Java.Interop;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class FollowAnalyticsService : IFollowAnalyticsService
    {
        private static readonly JniPeerMembers _members = new XAPeerMembers("com/followanalytics/FollowAnalytics", typeof(global::Java.Lang.Object));

        public unsafe void SetUserId(string userID)
        {
            // The Java string is a local reference, and it is released in finally even if the call
            // throws.
            var native_userID = JNIEnv.NewString(userID);
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                __args[0] = new JniArgumentValue(native_userID);
                // The signature string selects the static void method setUserId, which takes one
                // String.
                _members.StaticMethods.InvokeVoidMethod("setUserId.(Ljava/lang/String;)V", __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_userID);
            }
        }
    }
}
