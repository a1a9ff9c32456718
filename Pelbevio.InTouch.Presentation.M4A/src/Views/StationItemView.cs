/*
 * Shows one station as a checkable list row. After inflation, OnFinishInflate finds the child
 * views by id. Each later assignment of Station then fills the caption, description lines, status
 * text, type icon and problem marker from them. The check button drives the checked state, which
 * is mirrored into Activated and into the drawable state. A click on that button raises
 * CheckButtonClick with adapter-style item-click arguments. Type icons come from two static arrays
 * that are built once and shared by every instance.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
	/// <summary>
	/// Register sets the Java class name under which Android knows this view, such as in layout
	/// files.
	/// </summary>
	[Register("pelbevio.intouch.presentation.m4a.views.StationItemView")]
	public class StationItemView : LinearLayout, ICheckable
	{
		/// <summary>
		/// Assigned together with loadingIconArray on the first GetGroupIcon call; each of the two
		/// arrays holds seven drawables.
		/// </summary>
		private static int[] unloadingIconArray;

		private static int[] loadingIconArray;

		private TextView labelHeader;

		private TextView labelStatus;

		private IPresentationStation station;

		private CheckedTextView checkButton;

		private ImageView typeIcon;

		private View detailsButton;

		private ImageView draggingButton;

		private LinearLayout labelDescriptionLines;

		private View wasProblem;

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.InTouch.Presentation.M4A.Views.StationItemView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public StationItemView(Context context) : base(context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.InTouch.Presentation.M4A.Views.StationItemView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public StationItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.InTouch.Presentation.M4A.Views.StationItemView"/> class.
		/// </summary>
		/// <param name="javaReference">Java reference.</param>
		/// <param name="transfer">Transfer.</param>
		protected StationItemView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Uses AdapterView.ItemClickEventArgs so a listener can treat a check-button tap like an
		/// item click in the parent list.
		/// </summary>
		public event EventHandler<AdapterView.ItemClickEventArgs> CheckButtonClick;

		public int ItemId { get; set; }

		public bool Checked
		{
			get
			{
				// Before inflation checkButton is null and the getter reports false, but the
				// setter would throw.
				return this.checkButton != null && this.checkButton.Checked;
			}

			set
			{
				this.checkButton.Checked = value;
				// Activated follows the checked state, so state-based backgrounds of the row
				// change with it.
				this.Activated = value;
			}
		}

		public bool DetailsButtonVisible
		{
			get
			{
				return this.detailsButton.Visibility == ViewStates.Visible;
			}

			set
			{
				// Gone takes the button out of the layout, unlike SetTextOrHide, which keeps
				// hidden labels' space.
				this.detailsButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public bool DraggingButtonVisible
		{
			get
			{
				return this.draggingButton.Visibility == ViewStates.Visible;
			}

			set
			{
				this.draggingButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public ViewStates CheckButtonVisible
		{
			get
			{
				return this.checkButton.Visibility;
			}

			set
			{
				this.checkButton.Visibility = value;
			}
		}

		internal IPresentationStation Station
		{
			get
			{
				return this.station;
			}

			set
			{
				// FillLabels reads the child views, so Station may only be set after
				// OnFinishInflate.
				this.station = value;

				this.FillLabels();
			}
		}

		public void Toggle()
		{
			this.Checked = !this.Checked;
		}

		protected override int[] OnCreateDrawableState(int extraSpace)
		{
			// Asks for one extra slot so MergeDrawableStates has room to add StateChecked.
			var drawableState = base.OnCreateDrawableState(extraSpace + 1);
			if (this.Checked)
			{
				LinearLayout.MergeDrawableStates(drawableState, new int[] { Android.Resource.Attribute.StateChecked });
			}

			return drawableState;
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
			labelHeader = FindViewById<TextView>(Common.Resource.Id.StationItem_HeaderLabel);
			labelStatus = FindViewById<TextView>(Common.Resource.Id.StationItem_StatusLabel);
			labelDescriptionLines = FindViewById<LinearLayout>(Common.Resource.Id.StationItem_DescriptionLines);
			checkButton = FindViewById<CheckedTextView>(Common.Resource.Id.StationItem_CheckButton);
			typeIcon = FindViewById<ImageView>(Common.Resource.Id.StationItem_TypeImage);
			detailsButton = FindViewById<View>(Common.Resource.Id.StationItem_DetailsButton);
			draggingButton = FindViewById<ImageView>(Common.Resource.Id.StationItem_DraggingButton);
			wasProblem = FindViewById<View>(Common.Resource.Id.StationItem_WasProblem);

			this.checkButton.Click += this.CheckButtonClicked;
		}

		/// <summary>
		/// Loading and Unloading wrap the group over seven colours, e.g. group 9 gives 9 % 7 = 2,
		/// the third icon. Pause and Via have fixed icons, and any other type falls back to the Via
		/// icon.
		/// </summary>
		private static int GetGroupIcon(StationType stationType, int group)
		{
			// Only loadingIconArray is tested because both arrays are assigned in this one block.
			if (StationItemView.loadingIconArray == null)
			{
				StationItemView.loadingIconArray = new int[]
				{
					Common.Resource.Drawable.BeladenBlau, Common.Resource.Drawable.BeladenDunkelGrau,
					Common.Resource.Drawable.BeladenGruen, Common.Resource.Drawable.BeladenOrange,
					Common.Resource.Drawable.BeladenRot, Common.Resource.Drawable.BeladenDunkelGruen,
					Common.Resource.Drawable.BeladenViolet
				};
				StationItemView.unloadingIconArray = new int[]
				{
					Common.Resource.Drawable.EntladenBlau, Common.Resource.Drawable.EntladenDunkelGrau,
					Common.Resource.Drawable.Entladengruen, Common.Resource.Drawable.EntladenOrange,
					Common.Resource.Drawable.EntladenRot, Common.Resource.Drawable.EntladenDunkelGruen,
					Common.Resource.Drawable.EntladenViolet
				};
			}

			switch (stationType)
			{
				case StationType.Loading:
					return StationItemView.loadingIconArray[group % StationItemView.loadingIconArray.Length];
				case StationType.Unloading:
					return StationItemView.unloadingIconArray[group % StationItemView.unloadingIconArray.Length];
				case StationType.Pause:
					return Common.Resource.Drawable.PauseStation;
				case StationType.Via:
					return Common.Resource.Drawable.ViaStation;
				default:
					return Common.Resource.Drawable.ViaStation;
			}
		}

		private void FillLabels()
		{
			SetTextOrHide(labelHeader, station.Caption);

			var desc = station.DescLines;
			// Without DescLines, two lines are built: DescLine1, then DescLine2. If DescLine2 is
			// empty, the local planned-from time is used instead, formatted with the preferences'
			// date format, or an empty string when there is no time.
			if (desc == null)
			{
				desc = new string[] { station.DescLine1, !String.IsNullOrEmpty(station.DescLine2) ? station.DescLine2 : station.LocalPlannedFrom?.ToString(PreferenceManager.Instance.DateTimeFormat) ?? string.Empty };
			}

			// Clears lines from a previous station so that setting Station again does not stack
			// them.
			this.labelDescriptionLines.RemoveAllViews();

			foreach (var line in desc)
			{
				// Empty lines are skipped, so a list of only empty lines leaves the container with
				// no children.
				if (!string.IsNullOrEmpty(line))
				{
					TextView lineTextView = new TextView(this.Context);
					lineTextView.SetTextAppearance(this.Context, Common.Resource.Style.StationListItemOtherLine);
					lineTextView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					lineTextView.Text = line;

					this.labelDescriptionLines.AddView(lineTextView);
				}
			}

			// A status of -1 hides the label.
			SetTextOrHide(labelStatus, this.GetStatusString());
			typeIcon.SetImageResource(GetGroupIcon(station.Type, station.Group));

			// An unknown (null) ProblemReported is treated as no problem.
			wasProblem.Visibility = (this.station.ProblemReported ?? false) ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Returns a string resource id, or -1 for no text. This covers NotProcessed and any
		/// unlisted status. For Processed and Processing, Loading stations get the load text and
		/// every other type gets the unload text.
		/// </summary>
		private int GetStatusString()
		{
			switch (station.Status)
			{
				case StationStatus.Arrived:
					return Common.Resource.String.StationStatusView_Arrived;
				case StationStatus.Departed:
					return Common.Resource.String.StationStatusView_Departed;
				case StationStatus.NotProcessed:
					return -1;
				case StationStatus.Processed:
					if (this.station != null)
					{
						return this.station.Type == StationType.Loading ? Common.Resource.String.StationStatusView_LoadWorkEnded : Common.Resource.String.StationStatusView_UnloadWorkEnded;
					}
					else
					{
						return Common.Resource.String.StationStatusView_WorkEnded;
					}

				case StationStatus.Processing:
					if (this.station != null)
					{
						return this.station.Type == StationType.Loading ? Common.Resource.String.StationStatusView_LoadWorkStarted : Common.Resource.String.StationStatusView_UnloadWorkStarted;
					}
					else
					{
						return Common.Resource.String.StationStatusView_WorkStarted;
					}

				case StationStatus.ProcessingError:
					return Common.Resource.String.StationStatusView_Error;
				default:
					return -1;
			}
		}

		private void CheckButtonClicked(object sender, EventArgs e)
		{
			// Passes the button's current state through the Checked setter so Activated stays in
			// step with it.
			this.Checked = this.checkButton.Checked;
			// Position is ItemId + 1 and id is ItemId, e.g. ItemId 3 gives position 4, id 3.
			this.CheckButtonClick?.Invoke(this, new AdapterView.ItemClickEventArgs((AdapterView)this.Parent, this, this.ItemId + 1, this.ItemId));
		}

		private void SetTextOrHide(TextView textView, int resId)
		{
			// -1 becomes an empty string, which hides the label; other ids are looked up through
			// the application context.
			SetTextOrHide(textView, resId == -1 ? string.Empty : Application.Context.GetString(resId));
		}

		private void SetTextOrHide(TextView textView, string text)
		{
			if (!string.IsNullOrWhiteSpace(text))
			{
				textView.Visibility = ViewStates.Visible;
				textView.Text = text;
			}
			else
			{
				// Invisible keeps the label's space, so the rest of the row does not shift when
				// there is no text.
				textView.Visibility = ViewStates.Invisible;
			}
		}
	}
}
