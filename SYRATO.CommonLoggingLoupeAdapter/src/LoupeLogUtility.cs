using Gibraltar.Agent;

namespace SYRATO.CommonLoggingLoupeAdapter
{
    /// <summary>
    /// Call these methods to end the current session with a particular status. You must remember to call the method because Gibraltar does not automatically
    /// call end session when your application is closing (under the assumption that means it crashed). You do new-ups of LoupeFactoryAdapter which start a 
    /// session when you do that. If you don't know why or have control over those two things you may not be able to control when the session end is occurring. Just remember to call one of the two methods at some point as a replacement to EndSession.
    /// </summary>
    /// <example>
    /// 
    ///     try
    ///     {
    ///         //various magic;
    ///         LoupeLogUtility.EndSessionNormally("We finished.");
    ///     }
    ///     catch(Exception ex)
    ///     {
    ///         //various magic;
    ///         LoupeLogUtility.EndSessionWithCrashedStatus("Crapssacre.");
    ///     }
    /// </example>
    public static class LoupeLogUtility
    {
        /// <summary>
        /// The agent does not end the session on its own at exit, so the host must call this method
        /// or the crashed variant.
        /// </summary>
        public static void EndSessionNormally(string message)
        {
            Log.EndSession(SessionStatus.Normal, message);
        }

        /// <summary>
        /// Use this when the host knows it is stopping because of a failure, so the session is
        /// recorded as crashed rather than normal.
        /// </summary>
        public static void EndSessionWithCrashedStatus(string message)
        {
            Log.EndSession(SessionStatus.Crashed, message);
        }
    }
}
