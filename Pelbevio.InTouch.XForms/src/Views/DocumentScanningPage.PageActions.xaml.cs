/*
 * Holds the page's edit actions and its response to view-model changes. AutoAdjust and Reset apply
 * filter presets through SetFilters, and Reset also sets CurrentPage's rotation back to zero.
 * RemovePage hands removal to the bound view model's RemoveCommand. The property-change handler
 * calls ForceUpdate and, when the state becomes Filter, shows GeneralFilters before raising
 * HasOnlyOnePage.
 */
using System;
using System.ComponentModel;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// Page for working with image after it was scanned.
    /// </summary>
    public partial class DocumentScanningPage : ContentPage
    {
        /// <summary>
        /// Apply simple auto adjust filter.
        /// </summary>
        private void AutoAdjust()
        {
            this.SetFilters(PageFilter.AutoAdjustSettings);
        }

        /// <summary>
        /// Reset filter to default.
        /// </summary>
        private void Reset()
        {
            // Rotation is cleared together with the filters, so Reset undoes both kinds of edit on
            // the current page.
            CurrentPage.SetRotatation(0);
            this.SetFilters(PageFilter.DefaultSettings);
        }

        /// <summary>
        /// Remove currently selected page.
        /// </summary>
        private void RemovePage()
        {
            // If no IDocumentScanningViewModel is bound, nothing is removed; a null RemoveCommand
            // is skipped by the null-conditional call.
            if (!(BindingContext is IDocumentScanningViewModel viewModel))
            {
                return;
            }

            viewModel.RemoveCommand?.Execute(null);
        }

        /// <summary>
        /// Reacts to property changes of the view model.
        /// </summary>
        private async void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Property names are matched as literal strings, so renaming a view-model property
            // stops these branches from running.
            switch (args.PropertyName)
            {
                case "Scanning":
                case "CurrentPage":
                    this.ForceUpdate(true);
                    break;
                case "DocumentScanningState":
                    this.ForceUpdate(false);
                    // The filter panel opens only when the new state is Filter, and HasOnlyOnePage
                    // is raised only after ShowFilterAsync has finished.
                    if (BindingContext is IDocumentScanningViewModel viewModel && viewModel.DocumentScanningState == DocumentScanningState.Filter)
                    {
                        await this.ShowFilterAsync(this.GeneralFilters);
                        this.OnPropertyChanged("HasOnlyOnePage");
                    }

                    break;
            }
        }
    }
}
