/*
 * Represents one stamp type of a sketch checklist item. It adds itself to its parent sketch view
 * model's Stamps list and holds in Value how many times that stamp is used. The sketch view model
 * rewrites Value after each change, and this class stores it in the checklist storage under the
 * item's number. Value is the only storable property.
 */
using System.Threading.Tasks;
using Autofac;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class ChecklistItemStampViewModel : ChecklistItemViewModel, IChecklistItemStampViewModel
    {
        #region Fields

        private int value = default;

        #endregion

        #region Constructor

        public ChecklistItemStampViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
        }

        #endregion

        #region Public Properties

        public string Sign { get; set; }

        public Color Color { get; set; }

        public int Value
        {
            get => value;
            set => SetValue(ref this.value, value);
        }

        /// <summary>
        /// Each time a sketch view model is assigned as parent, this instance is added to its
        /// Stamps, so assigning the same parent twice adds it twice.
        /// </summary>
        public override IChecklistItemViewModel Parent 
        { 
            get => base.Parent; 
            
            set
            {
                base.Parent = value;

                if (value is IChecklistItemSketchViewModel parent)
                {
                    parent.Stamps.Add(this);
                }
            }
        }

        public override bool IsBoundable => false;

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the stored count when one can be read, and 0 otherwise.
        /// </summary>
        public override Task LoadAsync()
        {
            var result = TryRead(default(int));

            if (result.Item1)
            {
                Value = result.Item2;
            }
            else
            {
                Value = default;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs only when dirty or forced; a count of 0 deletes the key instead of storing 0.
        /// </summary>
        public override Task SaveAsync(bool force = false)
        {
            if (IsDirty || force)
            {
                if (Value != default)
                {
                    ChecklistViewModel?.ChecklistStorage?.PutInt(Number.ToString(), Value);
                }
                else
                {
                    ChecklistViewModel?.ChecklistStorage?.DeleteKey(Number.ToString());
                }
            }

            return Task.CompletedTask;
        }

        public override Task ClearAsync()
        {
            Value = default;
            return Task.CompletedTask;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// A mandatory stamp passes only if it has been used at least once.
        /// </summary>
        protected override bool CheckInternal(bool rationale)
        {
            return !IsMandatory || Value > default(int);
        }

        protected override bool IsPropertyStorable(string propertyName)
        {
            return propertyName == nameof(Value);
        }
        
        #endregion
    }
}
