/*
 * Extension methods that run one call on a WCF channel and then close it, falling back to Abort
 * when a graceful close is not possible. The channel must be an ICommunicationObject, as proxies
 * from ChannelFactory.CreateChannel are. The cast happens in the finally block, so any other type
 * throws InvalidCastException only after the action has run.
 */
using System;
using System.ServiceModel;

namespace SYRATO.SELLEZO.TcsServiceClient
{
    public static class ChannelHelper
    {
        public static void Execute<T>(this T channel, Action<T> action)
        {
            try
            {
                action(channel);
            }
            finally
            {
                CloseOrAbortChannel((ICommunicationObject)channel);
            }
        }

        /// <summary>
        /// When the channel or func is null, returns default(TResult) without calling func, and the
        /// finally block then skips closing because the channel is null.
        /// </summary>
        public static TResult Execute<TChannel,TResult>(this TChannel channel, Func<TChannel, TResult> func)
        {
            TResult result;
            try
            {
                result = channel != null && func != null
                    ? func(channel)
                    : default(TResult);    
            }
            finally
            {
                CloseOrAbortChannel((ICommunicationObject)channel);
            }
            return result;
        }

        /// <summary>
        /// Closes the channel gracefully unless it is already Closed or Faulted.
        /// CommunicationException and TimeoutException from Close are swallowed and other
        /// exceptions rethrown. In every case, a channel not left Closed is aborted, so a faulted
        /// channel is aborted rather than closed, since Close on it would throw.
        /// </summary>
        private static void CloseOrAbortChannel(this ICommunicationObject communicationObject)
        {
            if (communicationObject == null) return;
            if (communicationObject.State == CommunicationState.Closed) return;

            try
            {
                if (communicationObject.State != CommunicationState.Faulted)
                {
                    communicationObject.Close();
                }
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (communicationObject.State != CommunicationState.Closed)
                {
                    communicationObject.AbortChannel();
                }
            }
        }

        /// <summary>
        /// Swallows exceptions from Abort so that cleanup does not replace an exception already
        /// thrown by the action or by Close.
        /// </summary>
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
