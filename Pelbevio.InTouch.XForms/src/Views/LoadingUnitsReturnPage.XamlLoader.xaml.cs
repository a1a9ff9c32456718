namespace Pelbevio.InTouch.XForms.Views
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Drawing;
    using Pelbevio.InTouch.XForms.Utils.Extensions;
    using Pelbevio.InTouch.XForms.Utils.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [XamlFilePath("Views\\LoadingUnitsReturnPage.xaml")]
    public partial class LoadingUnitsReturnPage : Xamarin.Forms.ContentPage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Pelbevio.InTouch.XForms.Utils.Views.SketchPad SketchPad;
        
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Pelbevio.InTouch.XForms.Views.LoadingUnitsReturnPage));
            SketchPad = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Pelbevio.InTouch.XForms.Utils.Views.SketchPad>(this, "SketchPad");
        }

        static (Pelbevio.InTouch.XForms.Utils.Interfaces.ICustomCommand, bool) GetCancelCommand(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.CancelCommand, true);
            }
            
            return default;
        }

        static global::System.Object GetCancelCommandSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (Pelbevio.InTouch.XForms.Utils.Extensions.SmartObservableCollection<Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitViewModel>, bool) GetLoadingUnits(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.LoadingUnits, true);
            }
            
            return default;
        }

        static global::System.Object GetLoadingUnitsSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (System.Boolean, bool) GetSignatureVisible(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.SignatureVisible, true);
            }
            
            return default;
        }

        static global::System.Object GetSignatureVisibleSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (Pelbevio.InTouch.XForms.Utils.Interfaces.ICustomCommand, bool) GetResetSignatureCommand(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.ResetSignatureCommand, true);
            }
            
            return default;
        }

        static global::System.Object GetResetSignatureCommandSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (Pelbevio.InTouch.XForms.Utils.Views.SmartBitmap, bool) GetBackgroundImage(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).BackgroundImage, true);
            }
            
            return default;
        }

        static global::System.Object GetBackgroundImageSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (Pelbevio.InTouch.XForms.Utils.Views.SmartBitmap, bool) GetDisabledBackgroundImage(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).DisabledBackgroundImage, true);
            }
            
            return default;
        }

        static global::System.Object GetDisabledBackgroundImageSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (System.Collections.Generic.IEnumerable<System.String>, bool) GetOptionalPrompt(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).OptionalPrompt, true);
            }
            
            return default;
        }

        static global::System.Object GetOptionalPromptSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (System.Boolean, bool) GetSignatureEnabled(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).SignatureEnabled, true);
            }
            
            return default;
        }

        static void SetSignatureEnabled(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel, System.Boolean value) {
            var source = viewModel;
            if ((source != null)) {
                ((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).SignatureEnabled = value;
                return;
            }
        }

        static global::System.Object GetSignatureEnabledSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (System.Boolean, bool) GetIsBlank(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).IsBlank, true);
            }
            
            return default;
        }

        static void SetIsBlank(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel, System.Boolean value) {
            var source = viewModel;
            if ((source != null)) {
                ((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).IsBlank = value;
                return;
            }
        }

        static global::System.Object GetIsBlankSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (Pelbevio.InTouch.XForms.Utils.Drawing.Sketch, bool) GetSketch(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (((Pelbevio.InTouch.XForms.Contracts.Interfaces.ISketchPadAwareViewModel)source).Sketch, true);
            }
            
            return default;
        }

        static global::System.Object GetSketchSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (System.Boolean, bool) GetIsValid(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.IsValid, true);
            }
            
            return default;
        }

        static global::System.Object GetIsValidSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (System.Boolean, bool) GetIsValidSecond(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.IsValid, true);
            }
            
            return default;
        }

        static global::System.Object GetIsValidSecondSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }

        static (Pelbevio.InTouch.XForms.Utils.Interfaces.ICustomCommand, bool) GetConfirmLoadingUnitsCommand(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            var source = viewModel;
            if ((source != null)) {
                return (source.ConfirmLoadingUnitsCommand, true);
            }
            
            return default;
        }

        static global::System.Object GetConfirmLoadingUnitsCommandSource(Pelbevio.InTouch.XForms.Contracts.Interfaces.ILoadingUnitsReturnViewModel viewModel) {
            return viewModel;
        }
    }
}
