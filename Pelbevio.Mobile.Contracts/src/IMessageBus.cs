using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// String-keyed messages; a subscription with arguments must be removed with the matching
    /// generic Unsubscribe, and one without arguments with the non-generic one.
    /// </summary>
    public interface IMessageBus
    {
        void Send(string message);

        /// <summary>
        /// Subscribers reach args only through the TArgs overload of Subscribe.
        /// </summary>
        void Send<TArgs>(string message, TArgs args);

        /// <summary>
        ///     Subscribe without arguments
        /// </summary>
        void Subscribe(object subscriber, string message, Action callback);

        /// <summary>
        ///     Subscribe for arguments
        /// </summary>
        void Subscribe<TArgs>(object subscriber, string message, Action<TArgs> callback);

        /// <summary>
        ///     Unsubscribe subscribed message with callback arguments
        /// </summary>
        void Unsubscribe<TArgs>(object subscriber, string message);

        /// <summary>
        ///     Unsubscribe subscribed message without callback arguments
        /// </summary>
        void Unsubscribe(object subscriber, string message);
    }
}
