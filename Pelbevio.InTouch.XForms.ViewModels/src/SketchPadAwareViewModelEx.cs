/*
 * Prepares a sketch-pad view model for one station: loads the background images from disk, decides
 * whether drawing is allowed, and fills the prompt lines. SignatureViewModel calls it on each
 * update, so every property is reassigned every time.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.ViewModels.Utils;
using Xamarin.Forms;
using static Pelbevio.InTouch.XForms.Utils.Extensions.ImageResourceExtension;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public static class SketchPadAwareViewModelEx
    {
         public static void InitSketchPad(this ISketchPadAwareViewModel viewModel, string backgroundImage, string disabledBackgroundImage, IStation station, IChecklistStorage checklistStorage)
        {
            if (!string.IsNullOrEmpty(backgroundImage))
            {
                viewModel.BackgroundImage = new SmartBitmap(backgroundImage.GetResource(imageResourceType: ImageResourceType.Disk));
            }
            else
            {
                // Clearing the image drops a background left over from the previous station.
                viewModel.BackgroundImage = null;
            }

            if (!string.IsNullOrWhiteSpace(disabledBackgroundImage))
            {
                viewModel.DisabledBackgroundImage = new SmartBitmap(disabledBackgroundImage.GetResource(imageResourceType: ImageResourceType.Disk));
                // SignatureViewModel passes its stored signature file here, so an existing
                // signature is shown read-only until the edit command turns signing back on.
                viewModel.SignatureEnabled = false;
            }
            else
            {
                viewModel.DisabledBackgroundImage = null;
                viewModel.SignatureEnabled = true;
            }

            // A missing station gives an empty list rather than null, so the view always receives
            // a sequence to show.
            if (station != null)
                viewModel.OptionalPrompt = SignatureDetailsResolver.Resolve(station, checklistStorage);
            else
                viewModel.OptionalPrompt = new List<string>();
        }
    }
}
