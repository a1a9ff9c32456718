/*
 * Presents a signature checklist field as a single button whose text is the designation. Clicking
 * it only raises SignClick and leaves capture to the subscriber. The signature counts as present
 * once storage holds any file under the item's key. ReadData keeps the storage and resolves that
 * key from the checklist item with this view's Number, so it must run before CheckMandatory.
 * WriteData does nothing because the signature lives as a file in storage.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System;
    using System.Linq;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Contracts.DataAccess;

    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Contracts.ObjectModel;
    using Pelbevio.InTouch.Presentation.Common;

    public class CheckListSignatureView : ChecklistBaseView
    {
        private Button signButton;

        private string itemKey;

        private IChecklistStorage storage;

        public CheckListSignatureView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CheckListSignatureView(Context context)
            : base(context)
        {
        }

        public CheckListSignatureView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckListSignatureView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public event EventHandler SignClick;
        
        public override string Designation
        {
            get
            {
                return this.signButton.Text;
            }

            set
            {
                this.signButton.Text = value;
            }
        }

        public override void ReadData(IChecklistStorage storage)
        {
            this.storage = storage;
            // First throws when no checklist item carries this Number.
            this.itemKey = this.storage.GetItemKey(this.storage.Checklist.Items.First(i => i.Number == this.Number));
        }

        public override void WriteData(IChecklistStorage storage)
        {
        }

        /// <summary>
        /// Marks the button red while no signature file is stored, and restores the theme's
        /// secondary text colour once one exists.
        /// </summary>
        public override bool CheckMandatory()
        {
            if (this.storage.GetFilesCollection(itemKey).Any())
            {
                this.signButton.SetTextColor(GetColor(Android.Resource.Attribute.TextColorSecondary));
                return true;
            }
            else
            {
                this.signButton.SetTextColor(Color.Red);
                return false;
            }
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.signButton = FindViewById<Button>(Resource.Id.CheckListSignatureView_Signature);
            this.signButton.Click += this.OnSignClick;
        }

        /// <summary>
        /// Virtual so a subclass can change what a click does. The sender passed on is the button,
        /// not this view.
        /// </summary>
        protected virtual void OnSignClick(object sender, EventArgs eventArgs)
        {
            SignClick?.Invoke(sender, eventArgs);
        }
    }
}
