/*
 * Code-behind for a compiled XAML page that passes itself to PageService.Inject, sends the back
 * button to the view model's cancel command, and gives its SketchPad element to any view model
 * that accepts one.
 */
using System;

using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
   {
   /// <summary>
   /// Represents a loading units return page.
   /// </summary>
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class LoadingUnitsReturnPage : ContentPage
      {
      /// <summary>
      /// Instantiates a LoadingUnitsReturnPage object.
      /// </summary>
      public LoadingUnitsReturnPage()
         {
         this.InitializeComponent();
         // Runs after InitializeComponent, so the XAML elements already exist when the page is
         // handed over.
         PageService.Inject( this );
         }

      /// <inheritdoc/>
      protected override Boolean OnBackButtonPressed()
         {
         if( this.BindingContext is ILoadingUnitsReturnViewModel viewModel )
            {
            viewModel.CancelCommand.Execute( null );
            }

         // Returning true marks the press handled, so the page is never popped by default, even
         // without a matching view model.
         return true;
         }

      /// <inheritdoc/>
      protected override void OnBindingContextChanged()
         {
         base.OnBindingContextChanged();

         if( this.BindingContext is ISketchPadAwareViewModel vm )
            {
            // Repeated on every binding context change, so a replacement view model also receives
            // the pad.
            vm.SketchPad = SketchPad;
            }
         }
      }
   }
