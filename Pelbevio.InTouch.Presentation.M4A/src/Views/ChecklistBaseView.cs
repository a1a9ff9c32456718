/*
 * Common base for checklist field views. Each subclass maps one field to its widgets, loads and
 * saves it through IChecklistStorage with ReadData and WriteData, and reports through
 * CheckMandatory whether the field holds a value.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Pelbevio.InTouch.Contracts.DataAccess;

    public abstract class ChecklistBaseView : LinearLayout
    {
        protected ChecklistBaseView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected ChecklistBaseView(Context context)
            : base(context)
        {
        }

        protected ChecklistBaseView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ChecklistBaseView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public abstract string Designation { get; set; }

        public bool IsMandatory { get; set; }

        /// <summary>
        /// Subclasses use Number as the storage key, either directly as a string or to find the
        /// matching checklist item.
        /// </summary>
        public long Number { get; set; }

        public abstract void ReadData(IChecklistStorage storage);

        public abstract void WriteData(IChecklistStorage storage);

        public abstract bool CheckMandatory();

        /// <summary>
        /// Looks up a colour resource through the application context, and falls back to black if
        /// the lookup throws.
        /// </summary>
        protected Color GetColor(int id)
        {
            try
            {
                return Application.Context.Resources.GetColor(id);
            }
            catch (Exception)
            {
                return Color.Black;
            }
        }
    }
}
