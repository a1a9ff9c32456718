/*
 * Presents a choice checklist field as a label plus a Spinner whose entries come from SetItems.
 * The SoloAdapter can be created before or after inflation, because SetItems and OnFinishInflate
 * each attach it to the spinner if the other side already exists, so the two may run in either
 * order. The chosen entry is stored as a string under the field's Number, and ReadData reselects
 * it by matching text.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Contracts.DataAccess;

    using Pelbevio.InTouch.Presentation.Common;
    using Pelbevio.Mobile.Forms.UI;

    public class CheckListComboView : ChecklistBaseView
    {
        private TextView designationView;

        private Spinner valueView;

        private SoloAdapter<string> adapter;

        public CheckListComboView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CheckListComboView(Context context)
            : base(context)
        {
        }

        public CheckListComboView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckListComboView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public override string Designation
        {
            get
            {
                return designationView.Text;
            }

            set
            {
                designationView.Text = value;
            }
        }
        
        public void SetItems(string[] valuesForEnumeration)
        {
            // The adapter is created once and reused, so later calls only replace its items.
            if (adapter == null)
            {
                adapter = new SoloAdapter<string>(UpdateView, Context, Android.Resource.Layout.SimpleListItem1);
                if (valueView != null)
                {
                    valueView.Adapter = adapter;
                }
            }

            adapter.SetItems(valuesForEnumeration);
        }

        public override void ReadData(IChecklistStorage storage)
        {
            string checkListValue = storage.GetString(this.Number.ToString(), null);
            if (!string.IsNullOrWhiteSpace(checkListValue))
            {
                // Selects the first entry equal to the stored string. If none matches, or nothing
                // is stored, the spinner keeps its current selection. SetItems must have run
                // before ReadData, because this loop reads the adapter's count.
                for (int i = 0; i < adapter.Count; i++)
                {
                    if (adapter.GetItem(i) == checkListValue)
                    {
                        valueView.SetSelection(i);
                        break;
                    }
                }
            }
        }

        public override bool CheckMandatory()
        {
            // Convert.ToString turns a missing selection into an empty string, so an empty spinner
            // fails the check and the label turns red. A non-blank choice turns the label back to
            // black.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(valueView.SelectedItem)))
            {
                designationView.SetTextColor(Color.Black);
                return true;
            }

            designationView.SetTextColor(Color.Red);
            return false;
        }

        public override void WriteData(IChecklistStorage storage)
        {
            storage.PutString(this.Number.ToString(), Convert.ToString(valueView.SelectedItem));
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            designationView = FindViewById<TextView>(Resource.Id.CheckListComboView_Designation);
            valueView = FindViewById<Spinner>(Resource.Id.CheckListComboView_Value);
            if (adapter != null)
            {
                valueView.Adapter = adapter;
            }
        }

        /// <summary>
        /// Callback given to the adapter: it writes the item text into the Text1 view of the
        /// built-in SimpleListItem1 row layout.
        /// </summary>
        private void UpdateView(string value, View view, bool newView)
        {
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = value;
        }
    }
}
