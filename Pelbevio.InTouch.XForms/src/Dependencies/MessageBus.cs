/*
 * Wraps the Xamarin.Forms MessagingCenter singleton behind IMessageBus and serializes every call
 * through one lock. Messages are always sent with this bus as the sender and object as the sender
 * type, and subscriptions listen for object senders.
 */
using System;
using Pelbevio.Mobile.Contracts;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Dependencies
{
   internal class MessageBus : IMessageBus
   {
      /// <summary>
      /// Held for the whole call, so subscriber callbacks run inside the lock while Send delivers
      /// them.
      /// </summary>
      private readonly object locker = new object();

      private readonly IMessagingCenter messagingCenterImplementation = MessagingCenter.Instance;

      public void Send(string message)
      {
         lock (locker)
         {
            // Sending with object as the sender type matches only subscriptions registered for
            // object senders, which is what Subscribe registers.
            messagingCenterImplementation.Send<object>(this, message);
         }
      }

      public void Send<TArgs>(string message, TArgs args)
      {
         lock (locker)
         {
            messagingCenterImplementation.Send<object, TArgs>(this, message, args);
         }
      }

      public void Subscribe(object subscriber, string message, Action callback)
      {
         lock (locker)
         {
            // The message source is dropped, and the caller's callback gets no arguments.
            messagingCenterImplementation.Subscribe<object>(
               subscriber,
               message,
               src => callback());
         }
      }

      public void Subscribe<TArgs>(object subscriber, string message, Action<TArgs> callback)
      {
         lock (locker)
         {
            messagingCenterImplementation.Subscribe<object, TArgs>(
               subscriber,
               message,
               (src, args) => callback(args));
         }
      }

      public void Unsubscribe<TArgs>(object subscriber, string message)
      {
         lock (locker)
         {
            // TArgs must be the same type used with Subscribe<TArgs>, otherwise MessagingCenter
            // finds no matching subscription to remove.
            messagingCenterImplementation.Unsubscribe<object, TArgs>(subscriber, message);
         }
      }

      public void Unsubscribe(object subscriber, string message)
      {
         lock (locker)
         {
            messagingCenterImplementation.Unsubscribe<object>(subscriber, message);
         }
      }
   }
}
