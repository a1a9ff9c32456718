/*
 * Copies one loading unit's description, count and given/taken numbers into plain properties on
 * update, and writes the given and taken values back to that same unit when ConfirmLoadingUnit is
 * called.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class LoadingUnitViewModel : ViewModelBase, ILoadingUnitViewModel
    {
        public LoadingUnitViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
        }

        public string Description { get; set; }

        public int Quantity { get; set; }

        public int Given { get; set; }

        public int Taken { get; set; }

        private ILoadingUnit LoadingUnit { get; set; }

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            if (data is ILoadingUnit loadingUnit)
            {
                this.LoadingUnit = loadingUnit;
                this.Description = loadingUnit.Description;
                this.Quantity = loadingUnit.Number;
                // A missing given or taken count is shown as 0.
                this.Given = loadingUnit.Given ?? default;
                this.Taken = loadingUnit.Taken ?? default;
            }
        }

        public void ConfirmLoadingUnit()
        {
            // A count of 0 is stored back as null, so an untouched field keeps no value;
            // UpdateAsync must have run first, because LoadingUnit is null until then.
            this.LoadingUnit.Given = this.Given == 0 ? null : this.Given;
            this.LoadingUnit.Taken = this.Taken == 0 ? null : this.Taken;
        }
    }
}
