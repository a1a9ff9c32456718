// Stand-in for Material's Snackbar: a shown snackbar is listed in Snackbar.Shown until its time is up or it
// is dismissed; a test or person taps its action with PerformAction.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using AView = Android.Views.View;

namespace Google.Android.Material.Snackbar
{
    public sealed class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private static readonly List<Snackbar> Showing = new List<Snackbar>();
        private Action<AView> action;

        private Snackbar(AView parent, string text, int duration)
        {
            Text = text;
            Duration = duration;
            // View is a bare view with no text or action button, unlike Material, whose View is
            // the snackbar's own layout.
            View = new AView(parent.Context);
        }

        public static IReadOnlyList<Snackbar> Shown
        {
            get
            {
                lock (Showing)
                    return Showing.ToList();
            }
        }

        public string Text { get; }
        public int Duration { get; private set; }
        public AView View { get; }
        public string ActionText { get; private set; }
        public bool IsShown => Shown.Contains(this);

        public static Snackbar Make(AView view, string text, int duration) =>
            new Snackbar(view ?? throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view."), text, duration);

        public Snackbar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        public Snackbar SetAction(string text, Action<AView> listener)
        {
            ActionText = text;
            action = listener;
            return this;
        }

        public void Show()
        {
            lock (Showing)
                Showing.Add(this);
            int millis = Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration;
            if (Duration != LengthIndefinite)
                new Handler(Looper.MainLooper).PostDelayed(Dismiss, millis);
        }

        public void Dismiss()
        {
            lock (Showing)
                Showing.Remove(this);
        }

        /// <summary>Taps the action button: the action runs on the main thread and the snackbar closes.</summary>
        public void PerformAction() => global::Android.App.AndroidHost.Invoke(() =>
        {
            Dismiss();
            action?.Invoke(View);
        });
    }
}
