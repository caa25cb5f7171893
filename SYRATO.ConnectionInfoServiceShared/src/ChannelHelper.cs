/*
 * Extension methods that run one call on a WCF channel and then shut the channel down, closing it
 * when possible and aborting it otherwise. This happens in a finally block, so it also runs when
 * the call throws. The channel must implement ICommunicationObject, as channels created by a
 * ChannelFactory do; otherwise the cast throws InvalidCastException.
 */
using System;
using System.ServiceModel;

namespace SYRATO.ConnectionInfoServiceShared
{
    public static class ChannelHelper
    {
        public static void Execute<T>(this T channel, Action<T> action)
        {
            try
            {
                action.Invoke(channel);
            }
            finally
            {
                CloseOrAbortChannel((ICommunicationObject) channel);
            }
        }

        public static TResult Execute<TChannel, TResult>(this TChannel channel, Func<TChannel, TResult> func)
        {
            try
            {
                // A null channel or null func returns default(TResult) without calling the
                // service, for example null for a string result or 0 for an int.
                return (channel != null && func != null) ? func.Invoke(channel) : default(TResult);
            }
            finally
            {
                CloseOrAbortChannel((ICommunicationObject) channel);
            }
        }

        private static void CloseOrAbortChannel(this ICommunicationObject communicationObject)
        {
            // A faulted channel skips Close, because Close on a faulted channel throws. The
            // finally block then aborts it.
            if (communicationObject == null || communicationObject.State == CommunicationState.Closed) return;
            try
            {
                if (communicationObject.State != CommunicationState.Faulted) communicationObject.Close();
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                // Other exceptions from Close propagate, but the finally block still aborts the
                // channel first.
                throw;
            }
            finally
            {
                // Example: a TimeoutException from Close is swallowed, the state is not Closed, so
                // Abort runs. After a successful Close the state is Closed and nothing more
                // happens.
                if (communicationObject.State != CommunicationState.Closed) AbortChannel(communicationObject);
            }
        }

        private static void AbortChannel(this ICommunicationObject communicationObject)
        {
            try
            {
                // Failures from Abort are ignored so that cleanup never replaces the caller's
                // result or exception.
                communicationObject.Abort();
            }
            catch (Exception)
            {
            }
        }
    }
}
