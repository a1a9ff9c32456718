/*
 * Supplies the rows of a functions menu from a fixed catalogue of ten entries built in the
 * constructor. FillList narrows that catalogue to the codes the caller asks for, numbers the kept
 * entries from zero and can rename the report entry. Count, GetItemId and GetView all read the
 * filtered list, which stays empty until FillList runs. GetView reuses or inflates a row and fills
 * its title and icon from the entry at that position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Functions list adapter.
    /// </summary>
    /// <seealso cref="BaseAdapter" />
    public class FunctionsListAdapter : BaseAdapter
    {
        /// <summary>
        /// Every possible entry in display order. FillList keeps this order and changes Id and
        /// DisplayNameText on these same objects, so those changes outlive a single call.
        /// </summary>
        private readonly List<FunctionsDialogListItem> allItemsList;

        /// <summary>
        /// Holdet die Activity.
        /// </summary>
        private readonly Activity activity;

        /// <summary>
        /// Starts empty, so Count is 0 before the first FillList; each FillList replaces it with a
        /// new list.
        /// </summary>
        private List<FunctionsDialogListItem> visibleItemsList;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionsListAdapter"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        public FunctionsListAdapter(Activity activity)
        {
            this.activity = activity;
            this.visibleItemsList = new List<FunctionsDialogListItem>();

            // The order of this initializer is the order rows appear in. Report and Checklist use
            // the same icon.
            this.allItemsList = new List<FunctionsDialogListItem>()
            {
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Gallery,
                    DisplayName = Resource.String.Functions_Gallery,
                    IconId = Resource.Drawable.Galerie
                },

                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Camera,
                    DisplayName = Resource.String.Functions_Camera,
                    IconId = Resource.Drawable.BildAufnehmen
                },

                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Signature,
                    DisplayName = Resource.String.Functions_Signature,
                    IconId = Resource.Drawable.Unterschrift
                },

                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Weight,
                    DisplayName = Resource.String.Functions_Weight,
                    IconId = Resource.Drawable.Gewicht
                },
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.SwapNumber,
                    DisplayName = Resource.String.Functions_SwapNumber,
                    IconId = Resource.Drawable.rueckgabewert
                },
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Report,
                    DisplayName = Resource.String.Functions_Report,
                    IconId = Resource.Drawable.Formular
                },
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Checklist,
                    DisplayName = Resource.String.Functions_Checklist,
                    IconId = Resource.Drawable.Formular
                },
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Problems,
                    DisplayName = Resource.String.Functions_Problem,
                    IconId = Resource.Drawable.Problem
                },
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.LoadingUnits,
                    DisplayName = Resource.String.Functions_LoadingUnits,
                    IconId = Resource.Drawable.lademittelrueckmeldung
                },
                new FunctionsDialogListItem()
                {
                    Code = FunctionsDialogRequestCode.Return,
                    DisplayName = Resource.String.Functions_Return,
                    IconId = Resource.Drawable.Zuruecksetzen
                },
            };
        }

        /// <summary>
        /// Gets the visible items list.
        /// </summary>
        /// <value>
        /// The visible items list.
        /// </value>
        public List<FunctionsDialogListItem> VisibleItemsList
        {
            get
            {
                return this.visibleItemsList;
            }
        }

        /// <summary>
        /// Get the count of elements.
        /// </summary>
        public override int Count
        {
            get
            {
                return this.visibleItemsList.Count;
            }
        }

        /// <summary>
        ///     Erstellt Liste der anzunzeigenden Funktionsknöpfen.
        /// </summary>
        /// <param name="visibleItems">Die Sichtbaren Funktionsknöpfe</param>
        /// <param name="reportName">Name der gerade aktiven Meldung</param>
        public void FillList(IList<FunctionsDialogRequestCode> visibleItems, string reportName)
        {
            int id = 0;

            // Membership filter: the order of visibleItems does not matter, repeated codes add no
            // extra rows and codes missing from the catalogue are ignored. Example: {Report,
            // Gallery} gives Gallery first, then Report.
            this.visibleItemsList = this.allItemsList.Where(x => visibleItems.Contains(x.Code)).ToList();
            // Post-increment on the captured local numbers entries by position, so in the example
            // above Gallery gets Id 0 and Report gets Id 1.
            this.visibleItemsList.ForEach(x => x.Id = id++);

            // An empty or whitespace reportName skips this step, so a name set by an earlier call
            // stays on the reused Report entry.
            if (!string.IsNullOrWhiteSpace(reportName))
            {
                var reportItem =
                    this.visibleItemsList.FirstOrDefault(i => i.Code == FunctionsDialogRequestCode.Report);
                // Null when Report was not among the requested codes; then the name is simply not
                // applied.
                if (reportItem != null)
                {
                    reportItem.DisplayNameText = reportName;
                }
            }
        }

        /// <summary>
        /// Gets the item at <paramref name="position" />.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>Returns the item.</returns>
        public override Java.Lang.Object GetItem(int position)
        {
            // Always null; the entry at a position is read through VisibleItemsList instead.
            return null;
        }

        /// <summary>
        /// Gets the item ID at <paramref name="position" />.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>Returns the item ID.</returns>
        public override long GetItemId(int position)
        {
            // After FillList the Id equals the position, e.g. position 2 returns 2. A position
            // outside the list throws ArgumentOutOfRangeException.
            return this.visibleItemsList[position].Id;
        }

        /// <summary>
        /// Creates the view at <paramref name="position" />.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="convertView">View converter.</param>
        /// <param name="parent">The parent view.</param>
        /// <returns>Returns the view.</returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is. When inflating, passing parent with attachToRoot
            // false gives correct layout parameters while leaving the list to attach the row.
            View view = convertView ?? this.activity.LayoutInflater.Inflate(Resource.Layout.FunctionsListItem, parent, false);

            TextView textView = view.FindViewById<TextView>(Resource.Id.title);
            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.icon);

            // A text name set by FillList takes precedence over the string resource in
            // DisplayName.
            if (string.IsNullOrWhiteSpace(this.visibleItemsList[position].DisplayNameText))
            {
                // This SetText overload takes a resource id, not literal text.
                textView.SetText(this.visibleItemsList[position].DisplayName);
            }
            else
            {
                // A row reused from an entry with a different name gets both title and icon
                // overwritten here and below, so nothing stale remains.
                textView.Text = this.visibleItemsList[position].DisplayNameText;
            }

            int iconId = this.visibleItemsList[position].IconId;
            imageView.SetImageResource(iconId);

            return view;
        }
    }
}
