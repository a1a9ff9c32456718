/*
 * Code-behind for a documents list page: picking an item passes it to the bound view model's open
 * command, then clears the selection. UpdateOnAppearing, handed to PageService, also clears it.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsPage : ContentPage
    {
        public DocumentsPage()
        {
            InitializeComponent();
            PageService.Inject(this, null, null, null, null, null, null, null, null, null, new Action(UpdateOnAppearing), null, null);
        }

        private void UpdateOnAppearing()
        {
            Documents.SelectedItem = null;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Documents != null && sender == Documents)
            {
                // Only the first selected item is used; an empty or null selection gives null, so
                // nothing opens.
                var selectedItem = e.CurrentSelection?.Any() == true ? e.CurrentSelection[0] : null;
                var viewModel = BindingContext as IDocumentsViewModel;
                if (viewModel != null && selectedItem is IDocument document)
                {
                    viewModel.OpenDocumentCommand?.Execute(document);
                    // Clearing re-raises this handler with an empty selection, which does nothing,
                    // and lets the same document be picked again.
                    Documents.SelectedItem = null;
                }
            }
        }
    }
}
