/*
 * Defers work until the fragment is resumed. RunAction runs an action at once while the fragment
 * is resumed and otherwise queues it. OnResume then runs the queued actions in the order they were
 * added and empties the queue.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Pelbevio.Mobile.Forms.Service;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Forms.M4A
{
    public class DetachableFragmentBase : global::Android.App.Fragment
    {
        public DetachableFragmentBase()
        {
            // Queued actions are held until the next OnResume, and nothing else removes them.
            this.actionQueue = new List<Action>(3);
        }
        public void RunAction(Action action)
        {
            if (this.IsResumed)
            {
                action();
            }
            else
            {
                this.actionQueue.Add(action);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            foreach (var action in this.actionQueue)
            {
                action();
            }

            this.actionQueue.Clear();
        }

        private readonly IList<Action> actionQueue;
    }
}
