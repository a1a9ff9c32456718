/*
 * Shows a list dialog of function choices and raises FunctionsItemRequest with the chosen code.
 * FunctionsListAdapter builds the list from a set of request codes and a report name. The codes
 * and name come from the constructor or from SetVisibleItems before the dialog is created.
 * OnSaveInstanceState stores them as an int array and a string, and OnCreateDialog reads them back
 * when the dialog is rebuilt, so the same list reappears after recreation.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Android.App;
    using Android.Content;
    using Android.OS;

    using Pelbevio.InTouch.Contracts.Presentation;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

    internal class FunctionsDialogFragment : Android.App.DialogFragment
    {
        private IList<FunctionsDialogRequestCode> visibleItems;        
        private FunctionsListAdapter listAdapter;
        private string reportName;

        public FunctionsDialogFragment()
        {
        }

        public FunctionsDialogFragment(IList<FunctionsDialogRequestCode> visibleItems)
        {
            this.visibleItems = visibleItems;
        }

        public event EventHandler<FunctionsDialogEventArgs> FunctionsItemRequest;
        
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            this.listAdapter = new FunctionsListAdapter(this.Activity);
            if (savedInstanceState != null)
            {
                // Saved state takes precedence over values set earlier; the stored ints are cast
                // back to request codes.
                this.visibleItems = Array.ConvertAll(savedInstanceState.GetIntArray("VisibleItems"), x => (FunctionsDialogRequestCode)x).ToList();
                this.reportName = savedInstanceState.GetString("reportName");
            }

            this.listAdapter.FillList(this.visibleItems, this.reportName);

            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
            builder.SetTitle(Resource.String.StationDetail_Functions);
            builder.SetAdapter(this.listAdapter, this.Handler);            
            AlertDialog dialog = builder.Create();
            // Touching outside the list closes the dialog without raising FunctionsItemRequest.
            dialog.SetCanceledOnTouchOutside(true);
            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutIntArray(
                "VisibleItems",
                Array.ConvertAll(this.visibleItems.ToArray(), x => (int)x));
            outState.PutString("reportName", this.reportName);
        }

        public void SetVisibleItems(IList<FunctionsDialogRequestCode> functionsDialogRequestCodes, string rapName)
        {
            this.visibleItems = functionsDialogRequestCodes;
            this.reportName = rapName;
        }

        /// <summary>
        /// Which is matched against the Id of the adapter's entries rather than used as a list
        /// position. First throws InvalidOperationException if no entry has that Id.
        /// </summary>
        private void Handler(object sender, DialogClickEventArgs dialogClickEventArgs)
        {
            FunctionsDialogRequestCode code = this.listAdapter.VisibleItemsList.First(x => x.Id == dialogClickEventArgs.Which).Code;
            this.FunctionsItemRequest?.Invoke(this, new FunctionsDialogEventArgs { FunctionsDialogRequest = code });
        }
    }
}
