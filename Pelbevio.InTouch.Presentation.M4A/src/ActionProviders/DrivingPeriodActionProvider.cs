using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.ActionProviders
{
    /// <summary>
    /// The action bar's driving period item: it shows the driver's driving state and tells when the driver picks
    /// another one.
    /// </summary>
    public class DrivingPeriodActionProvider : ActionProvider
    {
        /// <summary>The driving states the driver picks from, in the order of DrivingPeriodsArray's labels.</summary>
        private static readonly DrivingState[] States = { DrivingState.None, DrivingState.Drive, DrivingState.Work, DrivingState.Break };

        /// <summary>The item's view in the action bar, once made.</summary>
        private View actionView;

        public DrivingPeriodActionProvider(Context context) : base(context)
        {
        }

        public event EventHandler<DrivingStateEventArgs> DrivingStateChanged;

        public DrivingState DrivingState { get; private set; }

        public DateTime Timestamp { get; private set; }

        /// <summary>The action bar's view: the driving state and since when it holds; a tap lists the states to pick.</summary>
        public override View OnCreateActionView()
        {
            this.actionView = LayoutInflater.From(this.Context).Inflate(Resource.Layout.DrivingPeriodAction, null);
            this.actionView.Click += this.ActionViewClick;
            this.ShowDrivingState();
            return this.actionView;
        }

        public void SetDrivingState(DrivingState drivingState, DateTime timestamp)
        {
            DrivingState = drivingState;
            Timestamp = timestamp;
            this.ShowDrivingState();
        }

        /// <summary>The driver picks a driving state; it starts now.</summary>
        public void SelectDrivingState(DrivingState drivingState)
        {
            SetDrivingState(drivingState, DateTime.Now);
            DrivingStateChanged?.Invoke(this, new DrivingStateEventArgs(drivingState, Timestamp));
        }

        private void ShowDrivingState()
        {
            if (this.actionView != null)
            {
                this.actionView.FindViewById<TextView>(Resource.Id.DrivingPeriodItem_Label).Text = this.Label(this.DrivingState);
                this.actionView.FindViewById<TextView>(Resource.Id.DrivingPeriodItem_Time).Text = this.Time();
            }
        }

        /// <summary>The state's label; a state not in the list (an undefined value) is shown as the first, availability.</summary>
        private string Label(DrivingState drivingState)
        {
            return this.Context.Resources.GetStringArray(Resource.Array.DrivingPeriodsArray)[Math.Max(0, Array.IndexOf(States, drivingState))];
        }

        /// <summary>Since when the current state holds; empty while no state has been set.</summary>
        private string Time()
        {
            return this.Timestamp == default(DateTime) ? string.Empty : this.Timestamp.ToShortTimeString();
        }

        /// <summary>How long the current state has held, with days from one day on.</summary>
        private string Period()
        {
            TimeSpan span = DateTime.Now - this.Timestamp;
            return span.Days > 0
                ? string.Format(this.Context.GetString(Resource.String.DrivingPeriodItem_SpanFormatWithDays), span.Days, span.Hours, span.Minutes)
                : string.Format(this.Context.GetString(Resource.String.DrivingPeriodItem_SpanFormat), span.Hours, span.Minutes);
        }

        private void ActionViewClick(object sender, EventArgs e)
        {
            new AlertDialog.Builder(this.Context)
                .SetAdapter(new DrivingPeriodAdapter(this), (s, a) => this.SelectDrivingState(States[a.Which]))
                .Show();
        }

        /// <summary>The list of the driving states: the current one's row also shows since when and how long it holds.</summary>
        private sealed class DrivingPeriodAdapter : BaseAdapter
        {
            private readonly DrivingPeriodActionProvider provider;

            public DrivingPeriodAdapter(DrivingPeriodActionProvider provider)
            {
                this.provider = provider;
            }

            public override int Count
            {
                get
                {
                    return States.Length;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return null;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView ?? LayoutInflater.From(this.provider.Context).Inflate(Resource.Layout.DrivingPeriodItem, parent, false);
                bool current = States[position] == this.provider.DrivingState && this.provider.Timestamp != default(DateTime);

                view.FindViewById<TextView>(Resource.Id.DrivingPeriodItem_Label).Text = this.provider.Label(States[position]);
                view.FindViewById(Resource.Id.DrivingPeriodItem_CurrentPanel).Visibility = current ? ViewStates.Visible : ViewStates.Gone;
                view.FindViewById<TextView>(Resource.Id.DrivingPeriodItem_Time).Text = current ? this.provider.Time() : string.Empty;
                view.FindViewById<TextView>(Resource.Id.DrivingPeriodItem_Period).Text = current ? this.provider.Period() : string.Empty;
                return view;
            }
        }
    }
}
