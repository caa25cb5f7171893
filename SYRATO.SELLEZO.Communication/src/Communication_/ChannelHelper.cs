/*
 * Extension methods that run one call on a WCF channel and always shut the channel down
 * afterwards: Close when it is still usable, Abort when it is faulted or when Close fails.
 */
using System;
using System.ServiceModel;

namespace SYRATO.SELLEZO.Communication_
{
    /// <seealso cref="https://docs.microsoft.com/en-us/dotnet/api/system.servicemodel.icommunicationobject#Remarks"/>
    public static class ChannelHelper
    {
        /// <summary>
        /// The channel must implement ICommunicationObject, as WCF proxies do; otherwise the cast
        /// in finally throws and replaces any exception thrown by action.
        /// </summary>
        public static void Execute<T>(this T channel, Action<T> action)
        {
            try
            {
                action(channel);
            }
            finally
            {
                ((ICommunicationObject)channel).CloseOrAbortChannel();
            }
        }

        public static TResult Execute<TChannel, TResult>(this TChannel channel, Func<TChannel, TResult> func)
        {
            try
            {
                // When channel or func is null, func is not called and default(TResult) is
                // returned; the null channel then passes straight through the close step.
                return channel != null && func != null ? func(channel) : default(TResult);
            }
            finally
            {
                ((ICommunicationObject)channel).CloseOrAbortChannel();
            }
        }

        // see http://stackoverflow.com/questions/1374794/wcf-closing-client-communication-object-properly
        private static void CloseOrAbortChannel(this ICommunicationObject communicationObject)
        {
            if (communicationObject == null || communicationObject.State == CommunicationState.Closed)
                return;

            try
            {
                // A faulted channel cannot be closed, so Close is skipped and the finally aborts
                // it instead.
                if (communicationObject.State != CommunicationState.Faulted)
                    communicationObject.Close();
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                // CommunicationException and TimeoutException from Close are swallowed; any other
                // exception is rethrown, but only after the finally has aborted the channel.
                throw;
            }
            finally
            {
                if (communicationObject.State != CommunicationState.Closed)
                    communicationObject.AbortChannel();
            }
        }

        private static void AbortChannel(this ICommunicationObject communicationObject)
        {
            try
            {
                communicationObject.Abort();
            }
            catch (Exception)
            {
            }
        }
    }
}
