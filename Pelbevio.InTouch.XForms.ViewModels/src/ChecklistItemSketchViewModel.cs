/*
 * Drives a multi-page sketch pad for a checklist item. It chooses the brush, paper line pattern
 * and input mode that the item's tool, paper-type and input-type flags allow, and restores earlier
 * choices from app preferences. Every brush change goes through ReplaceBrush, which clones the
 * chosen brush and reapplies the color and stroke width remembered for that tool, so these
 * settings survive switching tools. Choosing a stamp clears the brush but keeps the previous one,
 * which is restored after a stroke when neither pencil nor marker is allowed. Undo, redo, reset
 * and stroke completion recount the stamps used in the sketch into Stamps. The result is exported
 * as a PDF document or as JPEG streams, depending on the item's result format.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using SkiaSharp;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Pelbevio.Mobile.Common;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Color = Xamarin.Forms.Color;
using Brush = Pelbevio.InTouch.XForms.Utils.Drawing.Brush;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class ChecklistItemSketchViewModel : ChecklistItemSignatureViewModel, IChecklistItemSketchViewModel
    {
        #region Fields

        /// <summary>
        /// Remembered stroke width per tool, keyed by the uncloned brush passed to ReplaceBrush
        /// (SelectedTool), so each tool keeps its own width.
        /// </summary>
        private readonly ConcurrentDictionary<object, float> strokeWidths = new ConcurrentDictionary<object, float>();
        /// <summary>
        /// Remembered color per tool, keyed the same way as strokeWidths.
        /// </summary>
        private readonly ConcurrentDictionary<object, Color> colors = new ConcurrentDictionary<object, Color>();

        private Brush brush = null;
        private Stamp stamp = null;
        /// <summary>
        /// Brush that was active before a stamp was chosen; ExecuteStrokeCompletedCommand puts it
        /// back when neither pencil nor marker is allowed.
        /// </summary>
        private Brush lastUsedBrush = null;
        private LinePattern linePattern = null;
        private bool isStampPickerVisible = false;
        private bool isColorPickerVisible = false;
        private bool isSizePickerVisible = false;
        private bool isLinePatternPickerVisible = false;
        /// <summary>
        /// The uncloned brush last selected, used as the key into colors and strokeWidths; it is
        /// null while a stamp is active.
        /// </summary>
        private object selectedTool = null;

        #endregion

        public ChecklistItemSketchViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            SetBrushCommand = new CustomCommand<Brush>(ExecuteSetBrushCommand, CanExecuteSetBrushCommand);
            SetLinePatternCommand = new CustomCommand<LinePattern>(ExecuteSetLinePatternCommand, CanExecuteSetLinePatternCommand);
            ToggleColorPickerCommand = new CustomCommand(ExecuteToggleColorPickerCommand, CanExecuteToggleColorPickerCommand);
            ShowSizePickerCommand = new CustomCommand<Brush>(ExecuteShowSizePickerCommand, CanExecuteShowSizePickerCommand);
            StrokeCommand = new CustomCommand(ExecuteStrokeCommand, CanExecuteStrokeCommand);
            ToggleSettingsChooserCommand = new CustomCommand(ExecuteToggleSettingsChooserCommand, CanExecuteToggleSettingsChooserCommand);
            SetColorCommand = new CustomCommand<Color>(ExecuteSetColorCommand, CanExecuteSetColorCommand);
            // Undo, redo and the page commands have no CanExecute, so they stay enabled whatever
            // SignatureEnabled is.
            UndoCommand = new CustomCommand(ExecuteUndoCommand);
            RedoCommand = new CustomCommand(ExecuteRedoCommand);
            PrevCommand = new CustomCommand(ExecutePrevCommand);
            NextCommand = new CustomCommand(ExecuteNextCommand);
            RemovePageCommand = new CustomCommand(ExecuteRemovePageCommand);
            AddPageCommand = new CustomCommand(ExecuteAddPageCommand);
            ToggleStampPickerCommand = new CustomCommand(ExecuteToggleStampPickerCommand, CanExecuteToggleStampPickerCommand);
            SetStampCommand = new CustomCommand<IChecklistItemStampViewModel>(ExecuteSetStampCommand, CanExecuteSetStampCommand);

            // The tools can be used only while drawing is enabled.
            PropertyChangedFunctions.Add(nameof(SignatureEnabled), new[] { SetBrushCommand, SetLinePatternCommand, ToggleColorPickerCommand, ShowSizePickerCommand, StrokeCommand, ToggleSettingsChooserCommand, SetColorCommand, ToggleStampPickerCommand, SetStampCommand }
                .Select(command => (Action)command.ChangeCanExecute).ToList());
        }

        #region Public Properties

        #region Properties over IChecklistItem

        /// <summary>
        /// Assigning a non-null item reloads brush, paper and input settings, because all three
        /// depend on the item's flags; assigning null keeps the current settings.
        /// </summary>
        public override IChecklistItem ChecklistItem
        {
            get => base.ChecklistItem;
            set
            {
                base.ChecklistItem = value;
                if (value != null)
                {
                    UpdateSettings();
                }
            }
        }

        #endregion

        #region Properties over IChecklistItemSketchViewModel

        /// <summary>
        /// The setter also raises RelativeStrokeWidth, because that value is derived from the
        /// brush's stroke width.
        /// </summary>
        public Brush Brush
        {
            get => brush;
            private set
            {
                SetValue(ref brush, value);
                OnPropertyChanged(nameof(RelativeStrokeWidth));
            }
        }

        public Stamp Stamp
        {
            get => stamp;
            private set => SetValue(ref stamp, value);
        }

        public LinePattern LinePattern
        {
            get => linePattern;
            private set => SetValue(ref linePattern, value);
        }

        public object SelectedTool
        {
            get => selectedTool;
            private set => SetValue(ref selectedTool, value);
        }

        public bool IsStampPickerVisible
        {
            get => isStampPickerVisible;
            private set => SetValue(ref isStampPickerVisible, value);
        }

        public bool IsColorPickerVisible
        {
            get => isColorPickerVisible;
            private set => SetValue(ref isColorPickerVisible, value);
        }

        public bool IsSizePickerVisible
        {
            get => isSizePickerVisible;
            private set => SetValue(ref isSizePickerVisible, value);
        }

        /// <summary>
        /// Backed by isLinePatternPickerVisible; the chooser opens when the PaperLines or Lock tool
        /// is allowed.
        /// </summary>
        public bool IsSettingsChooserVisible
        {
            get => isLinePatternPickerVisible;
            private set => SetValue(ref isLinePatternPickerVisible, value);
        }

        public float RelativeStrokeWidth
        {
            // Maps the brush's stroke width from its MinStrokeWidth..MaxStrokeWidth range onto
            // 0..100; with no brush it reads 0.
            get => Brush?.StrokeWidth.Remap(Brush?.MinStrokeWidth ?? default, Brush?.MaxStrokeWidth ?? default, default, 100) ?? default;
            set
            {
                // The value is saved as given, before clamping; UpdateBrush reads it back when the
                // pencil tool is allowed.
                AppPreferences.Save("19FDB406-AE2921B5-A846-4F03-B390-D32E88BC6F81", value);
                // Clamped to 0..100 and then mapped into the brush's own range, so for example a
                // value of 150 becomes 100 and maps to MaxStrokeWidth.
                float strokeWidth = value.Clamp(0f, 100f).Remap(0, 100, Brush?.MinStrokeWidth ?? default, Brush?.MaxStrokeWidth ?? default);
                UpdateStrokeWidth(strokeWidth);
            }
        }

        /// <summary>
        /// Filled by stamp view models when their Parent is set to this object; UpdateUsedStamps
        /// refreshes each item's Value.
        /// </summary>
        public SmartObservableCollection<IChecklistItemStampViewModel> Stamps { get; } = new SmartObservableCollection<IChecklistItemStampViewModel>();

        #endregion

        #region Commands

        public ICustomCommand<Brush> SetBrushCommand { get; }

        public ICustomCommand<LinePattern> SetLinePatternCommand { get; }

        public ICustomCommand ToggleColorPickerCommand { get; }

        public ICustomCommand<Brush> ShowSizePickerCommand { get; }

        public ICustomCommand StrokeCommand { get; }

        public ICustomCommand ToggleSettingsChooserCommand { get; }

        public ICustomCommand<Color> SetColorCommand { get; }

        public ICustomCommand UndoCommand { get; }

        public ICustomCommand RedoCommand { get; }

        public ICustomCommand PrevCommand { get; }

        public ICustomCommand NextCommand { get; }

        public ICustomCommand RemovePageCommand { get; }

        public ICustomCommand AddPageCommand { get; }

        public ICustomCommand ToggleStampPickerCommand { get; }

        public ICustomCommand<IChecklistItemStampViewModel> SetStampCommand { get; }

        #endregion

        #endregion

        #region Protected Properties

        /// <summary>
        /// An unknown format falls back to pdf, which matches the fallback branch in GetStreams.
        /// </summary>
        protected override string Extension =>
            ChecklistItem.ResultFormats switch
            {
                CheckListItemResultFormats.Pdf => "pdf",
                CheckListItemResultFormats.Jpeg => "jpg",
                _ => "pdf"
            };

        protected override bool LoadDefault => false;

        protected override bool LoadDrawing => true;

        protected override bool SaveDrawing => true;

        #endregion

        #region Protected Methods

        /// <summary>
        /// The IsDisposed guard makes repeated calls return early; the sketch pad and the line
        /// pattern are disposed before their properties are cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                SketchPad.DisposeSafely();
                // LinePattern always holds a clone made in ExecuteSetLinePatternCommand, so
                // disposing it leaves the resource-dictionary instance untouched.
                LinePattern.DisposeSafely();
                strokeWidths.Clear();
                colors.Clear();

                SketchPad = null;
                Brush = null;
                Stamp = null;
                LinePattern = null;
                SelectedTool = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This is an iterator, so SketchPad is only read when the caller enumerates the result.
        /// </summary>
        protected override IEnumerable<Task<Stream>> GetStreams()
        {
            if (ChecklistItem.ResultFormats == CheckListItemResultFormats.Pdf)
            {
                yield return SketchPad.GetDocumentAsync(true);
            }
            else if (ChecklistItem.ResultFormats == CheckListItemResultFormats.Jpeg)
            {
                // The JPEG format yields one stream for each image the sketch pad returns.
                foreach (var stream in SketchPad.GetImages(SKEncodedImageFormat.Jpeg, true))
                {
                    yield return stream;
                }
            }
            else
            {
                yield return SketchPad.GetDocumentAsync(true);
            }
        }

        /// <summary>
        /// Stamp counts are recomputed before the base class handles the finished stroke.
        /// </summary>
        protected override void ExecuteStrokeCompletedCommand()
        {
            UpdateUsedStamps();
            base.ExecuteStrokeCompletedCommand();

            // Without pencil or marker, the only pen a user can get back after placing a stamp is
            // the brush saved in lastUsedBrush.
            if (!IsToolAvailable(CheckListItemSketchTools.Pencil) && !IsToolAvailable(CheckListItemSketchTools.Marker))
            {
                ReplaceBrush(lastUsedBrush);
            }
        }

        /// <summary>
        /// After the reset, the counts are recomputed from the cleared sketch and Sketch is raised
        /// for the view.
        /// </summary>
        protected override async Task ExecuteResetSignatureCommandAsync()
        {
            await base.ExecuteResetSignatureCommandAsync();
            UpdateUsedStamps();
            OnPropertyChanged(nameof(Sketch));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets every stamp count to zero, then adds one for each entry in Sketch.UsedStampIds
        /// whose number matches a stamp's item Number. For example, ids "12", "12", "7" give stamp
        /// 12 a Value of 2 and stamp 7 a Value of 1. Ids with no matching stamp are ignored, and a
        /// non-numeric id makes long.Parse throw.
        /// </summary>
        private void UpdateUsedStamps()
        {
            if (Stamps.Count > 0)
            {
                try
                {
                    // Held true for the whole recount and set back in finally, even if parsing
                    // throws.
                    SuppressNotification = true;

                    foreach (var item in Stamps)
                    {
                        item.Value = 0;
                    }

                    foreach (var stampId in Sketch.UsedStampIds)
                    {
                        var number = long.Parse(stampId);
                        var stamp = Stamps.FirstOrDefault(s => s.ChecklistItem.Number == number);

                        if (stamp != null)
                        {
                            stamp.Value++;
                        }
                    }
                }
                finally
                {
                    SuppressNotification = false;
                }
            }
        }

        private void UpdateSettings()
        {
            UpdateBrush();
            UpdatePaper();
            UpdateInput();
        }

        /// <summary>
        /// Builds the resource keys of the allowed brushes. The saved key is used only if it is in
        /// that list; otherwise the pencil key is used, even when the pencil is not allowed. The
        /// resolved brush is applied through SetBrushCommand, which also saves the preference and
        /// hides the pickers.
        /// </summary>
        private void UpdateBrush()
        {
            var availableBrushes = new List<string>();

            if (IsToolAvailable(CheckListItemSketchTools.Pencil))
            {
                availableBrushes.Add("Drawing.Brush.Pencil");
            }

            if (IsToolAvailable(CheckListItemSketchTools.Marker))
            {
                availableBrushes.Add("Drawing.Brush.Marker");
            }

            var selectedBrush = AppPreferences.Get("19FDB406-36C3E7A8-7C18-4511-B52E-010D849FE52F", "Drawing.Brush.Pencil");
            selectedBrush = availableBrushes.Contains(selectedBrush) ? selectedBrush : "Drawing.Brush.Pencil";

            var resolvedBrush = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, selectedBrush, (Brush)null);
            SetBrushCommand.Execute(resolvedBrush);

            // The default relative width is the resolved brush's current width mapped to 0..100;
            // with no brush it is 0.
            var strokeWidth = Brush?.StrokeWidth.Remap(Brush?.MinStrokeWidth ?? default, Brush?.MaxStrokeWidth ?? default, default, 100) ?? 0f;

            // Update the stroke width if needed
            if (IsToolAvailable(CheckListItemSketchTools.Pencil))
            {
                strokeWidth = AppPreferences.Get("19FDB406-AE2921B5-A846-4F03-B390-D32E88BC6F81", strokeWidth);
            }

            // Assigning through the property saves the value again and applies it, via
            // UpdateStrokeWidth, to the remembered width of the selected tool.
            RelativeStrokeWidth = strokeWidth;
        }

        /// <summary>
        /// The default is the first allowed pattern, checked in the order Dense, Compact, Sparse;
        /// if none is allowed the key is null. The saved pattern replaces the default only when the
        /// PaperLines tool is allowed and the saved key is among the allowed ones.
        /// </summary>
        private void UpdatePaper()
        {
            var availableLinePatterns = new List<string>();

            if (IsPaperTypeAvailable(CheckListItemSketchPaperTypes.Dense))
            {
                availableLinePatterns.Add("Drawing.LinePattern.Dense");
            }

            if (IsPaperTypeAvailable(CheckListItemSketchPaperTypes.Compact))
            {
                availableLinePatterns.Add("Drawing.LinePattern.Compact");
            }

            if (IsPaperTypeAvailable(CheckListItemSketchPaperTypes.Sparse))
            {
                availableLinePatterns.Add("Drawing.LinePattern.Sparse");
            }

            var defaultLinePattern = availableLinePatterns.FirstOrDefault();

            var linePattern = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, defaultLinePattern, (LinePattern)null);

            if (IsToolAvailable(CheckListItemSketchTools.PaperLines))
            {
                var selectedLinePattern = AppPreferences.Get("19FDB406-F1F3D572-59B2-41FC-A3E2-2ECFA518D387", (string)null);

                if (availableLinePatterns.Contains(selectedLinePattern))
                {
                    linePattern = DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, selectedLinePattern, (LinePattern)null);
                }
            }

            SetLinePatternCommand.Execute(linePattern);
        }

        private void UpdateInput()
        {
            // Stylus-only means the stylus is allowed and the finger is not; StylusOnly is left
            // unchanged when the Lock tool is available.
            var stylusOnly = IsInputTypeAvailable(CheckListItemSketchInputTypes.Stylus) && !IsInputTypeAvailable(CheckListItemSketchInputTypes.Finger);

            if (!IsToolAvailable(CheckListItemSketchTools.Lock))
            {
                StylusOnly = stylusOnly;
            }
        }

        /// <summary>
        /// Records the original as the selected tool and installs a clone of it. Unless the clone
        /// erases, the clone gets the color and width remembered for that tool. Passing null clears
        /// both the brush and the selected tool, which is how a stamp takes over.
        /// </summary>
        private void ReplaceBrush(Brush original)
        {
            SelectedTool = original;

            var clone = original?.Clone();

            if (clone != null)
            {
                if (clone.Mode != DrawMode.Erase)
                {
                    if (colors.TryGetValue(SelectedTool, out var savedColor))
                    {
                        clone.Color = savedColor;
                    }

                    if (strokeWidths.TryGetValue(SelectedTool, out var savedStrokeWidth))
                    {
                        clone.StrokeWidth = savedStrokeWidth;
                    }
                }
            }

            Brush = clone;
        }

        /// <summary>
        /// The change is applied to a clone, so Brush receives a new instance, and the color is
        /// remembered for the selected tool; erase brushes and a null brush are left unchanged.
        /// </summary>
        private void UpdateColor(Color color)
        {
            if (Brush != null)
            {
                if (Brush.Mode != DrawMode.Erase)
                {
                    var newBrush = Brush.Clone();
                    newBrush.Color = color;
                    colors[SelectedTool] = color;
                    Brush = newBrush;
                }
            }
        }

        /// <summary>
        /// Works like UpdateColor but for the stroke width, which is stored in strokeWidths.
        /// </summary>
        private void UpdateStrokeWidth(float strokeWidth)
        {
            if (Brush != null)
            {
                if (Brush.Mode != DrawMode.Erase)
                {
                    var newBrush = Brush.Clone();
                    newBrush.StrokeWidth = strokeWidth;
                    strokeWidths[SelectedTool] = strokeWidth;
                    Brush = newBrush;
                }
            }
        }

        /// <summary>
        /// All flags default to false, so a call with no arguments hides every picker; callers set
        /// at most one flag to true.
        /// </summary>
        private void SetPickersVisibility(bool sizePickerVisible = false, bool colorPickerVisible = false, bool settingsChooserVisible = false, bool stampPickerVisible = false)
        {
            IsSizePickerVisible = sizePickerVisible;
            IsColorPickerVisible = colorPickerVisible;
            IsSettingsChooserVisible = settingsChooserVisible;
            IsStampPickerVisible = stampPickerVisible;
        }

        /// <summary>
        /// Flag test against the item's allowed tools; with no item it is false.
        /// </summary>
        private bool IsToolAvailable(CheckListItemSketchTools tool)
        {
            return ChecklistItem?.SketchTools.HasFlag(tool) ?? false;
        }

        private bool IsPaperTypeAvailable(CheckListItemSketchPaperTypes type)
        {
            return ChecklistItem?.SketchPaperTypes.HasFlag(type) ?? false;
        }

        private bool IsInputTypeAvailable(CheckListItemSketchInputTypes input)
        {
            return ChecklistItem?.SketchInputTypes.HasFlag(input) ?? false;
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Flips the stamp picker and closes the other pickers.
        /// </summary>
        private void ExecuteToggleStampPickerCommand()
        {
            // Hide any opened pickers
            SetPickersVisibility(false, false, false, !IsStampPickerVisible);
        }

        private bool CanExecuteToggleStampPickerCommand()
        {
            return SignatureEnabled;
        }

        private bool CanExecuteSetStampCommand(IChecklistItemStampViewModel s)
        {
            return SignatureEnabled;
        }

        /// <summary>
        /// The stamp id is the item's Number as a string, which is what UpdateUsedStamps parses
        /// back; the color comes from the item's hex string.
        /// </summary>
        private void ExecuteSetStampCommand(IChecklistItemStampViewModel s)
        {
            Stamp = new Stamp()
            {
                Id = s.ChecklistItem.Number.ToString(),
                Sign = s.ChecklistItem.StampSign,
                Color = Color.FromHex(s.ChecklistItem.StampColor)
            };

            // Using Brush ?? lastUsedBrush keeps the earlier pen when stamps are chosen one after
            // another, because Brush is already null then.
            lastUsedBrush = Brush ?? lastUsedBrush;

            ReplaceBrush(null);
            SetPickersVisibility(false, false, false, false);
        }

        private bool CanExecuteSetBrushCommand(Brush b)
        {
            return SignatureEnabled;
        }

        private void ExecuteSetBrushCommand(Brush b)
        {
            // Choosing a brush ends stamp mode.
            Stamp = null;

            if (!string.IsNullOrWhiteSpace(b?.Id))
            {
                AppPreferences.Save("19FDB406-36C3E7A8-7C18-4511-B52E-010D849FE52F", b.Id);
            }
            else
            {
                // With no brush id the preference is removed, so UpdateBrush falls back to the
                // pencil key next time.
                AppPreferences.Remove("19FDB406-36C3E7A8-7C18-4511-B52E-010D849FE52F");
            }

            ReplaceBrush(b);
            SetPickersVisibility(false, false, false, false);
        }

        private bool CanExecuteToggleColorPickerCommand()
        {
            // The color picker also needs the ColorChoice flag.
            return SignatureEnabled && IsToolAvailable(CheckListItemSketchTools.ColorChoice);
        }

        private void ExecuteToggleColorPickerCommand()
        {
            // Hide any opened pickers
            SetPickersVisibility(false, !IsColorPickerVisible, false, false);
        }

        private bool CanExecuteSetColorCommand(Color c)
        {
            return SignatureEnabled;
        }

        private void ExecuteSetColorCommand(Color c)
        {
            UpdateColor(c);

            // Hide any opened pickers
            SetPickersVisibility(false, false, false, false);
        }

        private bool CanExecuteShowSizePickerCommand(Brush b)
        {
            // The size picker is gated on the Marker flag only.
            return SignatureEnabled && IsToolAvailable(CheckListItemSketchTools.Marker);
        }

        /// <summary>
        /// Selects b as the current tool first, so width changes made in the picker are remembered
        /// for it.
        /// </summary>
        private void ExecuteShowSizePickerCommand(Brush b)
        {
            ReplaceBrush(b);

            // Show the size picker only
            SetPickersVisibility(sizePickerVisible: true);
        }

        private void ExecuteStrokeCommand(object b)
        {
            // Hide any opened pickers
            SetPickersVisibility(false, false, false, false);

            // Raised so that bindings to Sketch pick up the new stroke.
            OnPropertyChanged(nameof(Sketch));
        }

        private bool CanExecuteStrokeCommand(object b)
        {
            return SignatureEnabled;
        }

        private bool CanExecuteToggleSettingsChooserCommand()
        {
            return SignatureEnabled && (IsToolAvailable(CheckListItemSketchTools.PaperLines) || IsToolAvailable(CheckListItemSketchTools.Lock));
        }

        private void ExecuteToggleSettingsChooserCommand()
        {
            // Hide any opened pickers
            SetPickersVisibility(false, false, !IsSettingsChooserVisible, false);
        }

        /// <summary>
        /// Saves the pattern id, or removes the preference when there is none, then closes the
        /// pickers and keeps a clone of the pattern, which Dispose later disposes.
        /// </summary>
        private void ExecuteSetLinePatternCommand(LinePattern l)
        {
            if (!string.IsNullOrWhiteSpace(l?.Id))
            {
                AppPreferences.Save("19FDB406-F1F3D572-59B2-41FC-A3E2-2ECFA518D387", l.Id);
            }
            else
            {
                AppPreferences.Remove("19FDB406-F1F3D572-59B2-41FC-A3E2-2ECFA518D387");
            }

            // Hide any opened pickers
            SetPickersVisibility(false, false, false, false);

            LinePattern = l?.Clone();
        }

        private bool CanExecuteSetLinePatternCommand(LinePattern l)
        {
            return SignatureEnabled && IsToolAvailable(CheckListItemSketchTools.PaperLines);
        }

        /// <summary>
        /// Undo and redo can add or remove stamp strokes, so the counts are recomputed.
        /// </summary>
        private void ExecuteUndoCommand()
        {
            SketchPad.Undo();
            UpdateUsedStamps();
            OnPropertyChanged(nameof(Sketch));
        }

        private void ExecuteRedoCommand()
        {
            SketchPad.Redo();
            UpdateUsedStamps();
            OnPropertyChanged(nameof(Sketch));
        }

        /// <summary>
        /// Page navigation and page changes only raise Sketch; the stamp counts are not recomputed
        /// here.
        /// </summary>
        private void ExecutePrevCommand()
        {
            SketchPad.Prev();
            OnPropertyChanged(nameof(Sketch));
        }

        private void ExecuteNextCommand()
        {
            SketchPad.Next();
            OnPropertyChanged(nameof(Sketch));
        }
        private void ExecuteRemovePageCommand()
        {
            SketchPad.RemovePage();
            OnPropertyChanged(nameof(Sketch));
        }

        private void ExecuteAddPageCommand()
        {
            SketchPad.AddPage();
            OnPropertyChanged(nameof(Sketch));
        }

        #endregion
    }
}
