/*
 * Builds the position item's view tree in code rather than XAML. Every binding path is a property
 * name taken from IPositionViewModel and resolves against the inherited BindingContext. From top
 * to bottom the view stacks a header with line values and an edit button, an inline checklist, a
 * checklist button, and an SSCC section holding codes and overs. InitializeLayout assigns the two
 * SSCC list fields, so they stay null until it runs.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    /// <summary>
    /// View for displaying list of positions for stop
    /// </summary>
    public partial class StopItemPositionsView : StackLayout
    {
        /// <summary>
        /// Set only in InitializeLayout; it renders each entry of Codes as a StopItemSSCCView.
        /// </summary>
        private StackLayout SsccCodes;

        /// <summary>
        /// Renders Overs the same way and shares the HasSsccs visibility flag with SsccCodes.
        /// </summary>
        private StackLayout SsccOverCodes;

        private void InitializeLayout()
        {
            var lineValues = new StackLayout();
            // The "." path binds each label to the LineValues item itself, so one label appears
            // per line value.
            BindableLayout.SetItemTemplate(lineValues, new DataTemplate(() =>
            {
                var lineLabel = new Label();
                lineLabel.SetBinding(Label.TextProperty, ".");
                return lineLabel;
            }));
            lineValues.SetBinding(BindableLayout.ItemsSourceProperty, nameof(IPositionViewModel.LineValues));

            var editButton = new Button();
            editButton.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.IsEditAllowed));
            editButton.SetBinding(Button.CommandProperty, nameof(IPositionViewModel.ShowEditCommand));

            var header = new Grid();
            // The star column takes the remaining width, which keeps the edit button at its
            // natural size on the right.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            header.Children.Add(lineValues, 0, 0);
            header.Children.Add(editButton, 1, 0);

            var checklistView = new ContentView { Content = new ChecklistView() };
            checklistView.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.ShowChecklistUnderPosition));
            // ChecklistView inherits the nested ChecklistViewModel through this wrapper instead of
            // the position view model.
            checklistView.SetBinding(BindingContextProperty, nameof(IPositionViewModel.ChecklistViewModel));

            var checklistButton = new Button();
            checklistButton.SetBinding(Button.TextProperty, nameof(IPositionViewModel.ChecklistDesignation));
            // The checklist opens through this button only when OpenChecklistInSeparateDialog is
            // true.
            checklistButton.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.OpenChecklistInSeparateDialog));
            checklistButton.SetBinding(Button.CommandProperty, nameof(IPositionViewModel.OpenChecklistCommand));
            checklistButton.SetBinding(Button.BorderColorProperty, nameof(IPositionViewModel.ChecklistBorderColor));

            var addOversButton = new Button();
            addOversButton.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.IsAddingOversAllowed));
            addOversButton.SetBinding(Button.CommandProperty, nameof(IPositionViewModel.ToggleAddingOversCommand));

            SsccCodes = new StackLayout();
            SsccCodes.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.HasSsccs));
            BindableLayout.SetItemTemplate(SsccCodes, new DataTemplate(() => new StopItemSSCCView()));
            SsccCodes.SetBinding(BindableLayout.ItemsSourceProperty, nameof(IPositionViewModel.Codes));

            SsccOverCodes = new StackLayout();
            SsccOverCodes.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.HasSsccs));
            BindableLayout.SetItemTemplate(SsccOverCodes, new DataTemplate(() => new StopItemSSCCView()));
            SsccOverCodes.SetBinding(BindableLayout.ItemsSourceProperty, nameof(IPositionViewModel.Overs));

            var ssccSection = new StackLayout();
            // Hiding this section hides the overs button and both lists, whatever their own flags
            // say.
            ssccSection.SetBinding(IsVisibleProperty, nameof(IPositionViewModel.OptionalSsccViewActive));
            ssccSection.Children.Add(addOversButton);
            ssccSection.Children.Add(SsccCodes);
            ssccSection.Children.Add(SsccOverCodes);

            // The order of these calls fixes the top-to-bottom stacking order.
            Children.Add(header);
            Children.Add(checklistView);
            Children.Add(checklistButton);
            Children.Add(ssccSection);
        }
    }
}
