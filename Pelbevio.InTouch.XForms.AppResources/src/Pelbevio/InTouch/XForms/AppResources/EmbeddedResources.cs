/*
 * Holds the manifest resource names of the fonts and images embedded in this assembly. Each name
 * is built from the root namespace, the folder path under Assets joined with dots, and the file
 * name with its extension. That is the form Assembly.GetManifestResourceStream expects. The class
 * has no logic or state; every member is a compile-time string constant. A name must match its
 * embedded resource exactly, so it has to change whenever its file is moved or renamed or the
 * project's root namespace changes.
 */
namespace Pelbevio.InTouch.XForms.AppResources
{
    /// <summary>
    /// Static and made only of const fields, so there is nothing to construct or initialise. Const
    /// values are copied into each calling assembly at compile time, so a changed name reaches
    /// callers in other assemblies only after those assemblies are rebuilt.
    /// </summary>
    public static class EmbeddedResources
    {
        /// <summary>
        /// The four OpenSans constants cover one family in bold italic, bold, italic and regular.
        /// The Assets.Fonts segment comes from the folder path with separators turned into dots.
        /// The hyphens in the file name are kept as they are, so OpenSans-Bold-Italic.ttf keeps its
        /// hyphens in the full name.
        /// </summary>
        public const string OpensansBoldItalic = "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Bold-Italic.ttf";

        public const string OpensansBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Bold.ttf";

        public const string OpensansItalic = "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Italic.ttf";

        public const string OpensansRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Fonts.OpenSans-Regular.ttf";

        /// <summary>
        /// From here to the radio-button entries, each SVG shares the prefix up to
        /// Assets.Images.intouch-icon-. Each constant name is its file name in Pascal case with the
        /// hyphens dropped, so intouch-icon-adjust-duotone-regular.svg becomes
        /// IntouchIconAdjustDuotoneRegular. Keeping that mapping lets a maintainer go from a
        /// constant to its file and back without searching.
        /// </summary>
        public const string IntouchIconAdjustDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-adjust-duotone-regular.svg";

        /// <summary>
        /// The four plain arrow entries differ only in direction, and each direction is a separate
        /// file. A new direction therefore needs both a new embedded file and a new constant here.
        /// </summary>
        public const string IntouchIconArrowDownRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-down-regular.svg";

        public const string IntouchIconArrowLeftRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-left-regular.svg";

        public const string IntouchIconArrowRightRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-right-regular.svg";

        public const string IntouchIconArrowUpRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-up-regular.svg";

        /// <summary>
        /// Some icons, such as attach, audio-document and availability, carry no weight or style
        /// suffix, so their file names end right after the shape name.
        /// </summary>
        public const string IntouchIconAttach = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-attach.svg";

        public const string IntouchIconAudioDocument = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-audio-document.svg";

        public const string IntouchIconAvailability = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-availability.svg";

        public const string IntouchIconBarcode = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-barcode.svg";

        public const string IntouchIconBreak = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-break.svg";

        public const string IntouchIconBrokenDocument = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-broken-document.svg";

        public const string IntouchIconChat = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-chat.svg";

        /// <summary>
        /// CheckRegular sorts before Checklist because the SVG entries follow an ordinal sort of
        /// their file names. In that sort a hyphen, code 0x2D, comes before any letter, so "check-"
        /// precedes "checkl". Following the same rule tells where a new file belongs.
        /// </summary>
        public const string IntouchIconCheckRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-check-regular.svg";

        public const string IntouchIconChecklist = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-checklist.svg";

        /// <summary>
        /// Outlined-duotone-regular comes before outlined-regular because "d" sorts before "r" in
        /// the ordinal order used throughout the SVG entries.
        /// </summary>
        public const string IntouchIconCircleAddOutlinedDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-add-outlined-duotone-regular.svg";

        public const string IntouchIconCircleAddOutlinedRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-add-outlined-regular.svg";

        /// <summary>
        /// The circle-arrow entries span four directions times three weights (bold, light,
        /// regular), which gives twelve constants. Adding a fourth weight would mean four new files
        /// and four new constants, one per direction.
        /// </summary>
        public const string IntouchIconCircleArrowDownBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-down-bold.svg";

        public const string IntouchIconCircleArrowDownLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-down-light.svg";

        public const string IntouchIconCircleArrowDownRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-down-regular.svg";

        public const string IntouchIconCircleArrowLeftBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-left-bold.svg";

        public const string IntouchIconCircleArrowLeftLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-left-light.svg";

        public const string IntouchIconCircleArrowLeftRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-left-regular.svg";

        public const string IntouchIconCircleArrowRightBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-right-bold.svg";

        public const string IntouchIconCircleArrowRightLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-right-light.svg";

        public const string IntouchIconCircleArrowRightRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-right-regular.svg";

        public const string IntouchIconCircleArrowUpBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-up-bold.svg";

        public const string IntouchIconCircleArrowUpLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-up-light.svg";

        public const string IntouchIconCircleArrowUpRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-arrow-up-regular.svg";

        /// <summary>
        /// The circle-check group has the same three weights as the circle-arrow group, and each
        /// weight is its own file and its own constant.
        /// </summary>
        public const string IntouchIconCircleCheckBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-check-bold.svg";

        public const string IntouchIconCircleCheckLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-check-light.svg";

        public const string IntouchIconCircleCheckRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-check-regular.svg";

        /// <summary>
        /// The outlined exclamation-mark entry comes before the plain one because "-" (0x2D) sorts
        /// before "." (0x2E). The same rule places IntouchIconCircle after every "circle-" entry.
        /// </summary>
        public const string IntouchIconCircleExclamationMarkOutlinedRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-exclamation-mark-outlined-regular.svg";

        public const string IntouchIconCircleExclamationMark = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-exclamation-mark.svg";

        /// <summary>
        /// The circle-minus group has four variants: bold, light, outlined-regular and regular. The
        /// circle-multiply group that follows has five, because it adds outlined-duotone-regular.
        /// The sets of variants differ from shape to shape, so a variant can't be assumed to exist
        /// without a constant for it.
        /// </summary>
        public const string IntouchIconCircleMinusBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-minus-bold.svg";

        public const string IntouchIconCircleMinusLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-minus-light.svg";

        public const string IntouchIconCircleMinusOutlinedRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-minus-outlined-regular.svg";

        public const string IntouchIconCircleMinusRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-minus-regular.svg";

        public const string IntouchIconCircleMultiplyBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-bold.svg";

        public const string IntouchIconCircleMultiplyLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-light.svg";

        public const string IntouchIconCircleMultiplyOutlinedDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-outlined-duotone-regular.svg";

        public const string IntouchIconCircleMultiplyOutlinedRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-outlined-regular.svg";

        public const string IntouchIconCircleMultiplyRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-regular.svg";

        public const string IntouchIconCirclePlusBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-plus-bold.svg";

        public const string IntouchIconCirclePlusLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-plus-light.svg";

        public const string IntouchIconCirclePlusRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-plus-regular.svg";

        /// <summary>
        /// IntouchIconCircle is the bare circle file, a different resource from every circle-*
        /// entry above it.
        /// </summary>
        public const string IntouchIconCircle = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle.svg";

        public const string IntouchIconCogDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-cog-duotone-regular.svg";

        public const string IntouchIconCogRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-cog-regular.svg";

        public const string IntouchIconContext = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-context.svg";

        public const string IntouchIconCropDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-crop-duotone-regular.svg";

        public const string IntouchIconDelete = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-delete.svg";

        public const string IntouchIconDocument = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-document.svg";

        public const string IntouchIconDrive = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-drive.svg";

        public const string IntouchIconEdit = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-edit.svg";

        public const string IntouchIconEraserSolidRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-eraser-solid-regular.svg";

        public const string IntouchIconFileDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-file-duotone-regular.svg";

        public const string IntouchIconFlashOn = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-flash-on.svg";

        public const string IntouchIconHamburger = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-hamburger.svg";

        public const string IntouchIconHandPointUp = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-hand-point-up.svg";

        public const string IntouchIconHighlighterSolidRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-highlighter-solid-regular.svg";

        /// <summary>
        /// KeyboardArrowDown is a file separate from ArrowDownRegular and CircleArrowDownRegular,
        /// so the three constants resolve to three different embedded resources.
        /// </summary>
        public const string IntouchIconKeyboardArrowDown = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-keyboard-arrow-down.svg";

        /// <summary>
        /// The three lines entries differ only in the density word (compact, dense, sparse), and
        /// each has the regular suffix.
        /// </summary>
        public const string IntouchIconLinesCompactRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-lines-compact-regular.svg";

        public const string IntouchIconLinesDenseRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-lines-dense-regular.svg";

        public const string IntouchIconLinesSparseRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-lines-sparse-regular.svg";

        public const string IntouchIconLockOpen = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-lock-open.svg";

        public const string IntouchIconMessageTemplate = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-message-template.svg";

        public const string IntouchIconMicrophone = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-microphone.svg";

        /// <summary>
        /// The minus, multiply and plus shapes without a circle each come in bold, light and
        /// regular, which gives nine constants that pair up with their circle counterparts above.
        /// </summary>
        public const string IntouchIconMinusBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-minus-bold.svg";

        public const string IntouchIconMinusLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-minus-light.svg";

        public const string IntouchIconMinusRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-minus-regular.svg";

        public const string IntouchIconMultiplyBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-multiply-bold.svg";

        public const string IntouchIconMultiplyLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-multiply-light.svg";

        public const string IntouchIconMultiplyRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-multiply-regular.svg";

        public const string IntouchIconPaperRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-paper-regular.svg";

        public const string IntouchIconPdfDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-pdf-duotone-regular.svg";

        public const string IntouchIconPencilSolidRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-pencil-solid-regular.svg";

        public const string IntouchIconPlusBold = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-plus-bold.svg";

        public const string IntouchIconPlusLight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-plus-light.svg";

        public const string IntouchIconPlusRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-plus-regular.svg";

        public const string IntouchIconRedoRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-redo-regular.svg";

        public const string IntouchIconSend = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-send.svg";

        public const string IntouchIconSlidersHorizontalDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-sliders-horizontal-duotone-regular.svg";

        public const string IntouchIconStampRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stamp-regular.svg";

        /// <summary>
        /// The seven stop-* entries share the stop- prefix and carry no weight suffix, so each
        /// constant name is IntouchIconStop followed by the rest of its file name in Pascal case.
        /// </summary>
        public const string IntouchIconStopArrived = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-arrived.svg";

        public const string IntouchIconStopDeparted = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-departed.svg";

        public const string IntouchIconStopLoading = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-loading.svg";

        public const string IntouchIconStopPause = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-pause.svg";

        public const string IntouchIconStopUnloading = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-unloading.svg";

        public const string IntouchIconStopVia = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-via.svg";

        public const string IntouchIconStopWorkEnd = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-work-end.svg";

        public const string IntouchIconSunDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-sun-duotone-regular.svg";

        public const string IntouchIconSyncDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-sync-duotone-regular.svg";

        public const string IntouchIconThermometerThreeQuartersDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-thermometer-three-quarters-duotone-regular.svg";

        public const string IntouchIconTruck = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-truck.svg";

        /// <summary>
        /// Undo has three files: duotone-regular, regular and the plain file without a suffix. The
        /// plain one sorts last because the "." after "undo" comes after "-" in ordinal order.
        /// </summary>
        public const string IntouchIconUndoDuotoneRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-undo-duotone-regular.svg";

        public const string IntouchIconUndoRegular = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-undo-regular.svg";

        public const string IntouchIconUndo = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-undo.svg";

        public const string IntouchIconUpDownLeftRight = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-up-down-left-right.svg";

        public const string IntouchIconWork = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-work.svg";

        /// <summary>
        /// The two radio-button files sit in the same Images folder but lack the intouch-icon-
        /// prefix, so their constant names start with RadioButton instead.
        /// </summary>
        public const string RadioButtonBorder = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.radio-button-border.svg";

        public const string RadioButtonCheckmark = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.radio-button-checkmark.svg";

        /// <summary>
        /// The signature images are PNG rather than SVG, and their file names use an underscore
        /// followed by a capital letter. The full name keeps that exact case, because a resource
        /// lookup by name is case-sensitive. GetManifestResourceStream returns null for a name that
        /// differs only in case.
        /// </summary>
        public const string SignatureHorizontal = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.signature_Horizontal.png";

        public const string SignatureVertical = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.signature_Vertical.png";

        /// <summary>
        /// The two logo PNGs also use underscores in their file names. Unlike the SVG entries, the
        /// four PNG entries are not in sorted order. The order of const fields has no effect on
        /// lookup, so entries can be placed anywhere in the class.
        /// </summary>
        public const string PelbevioIntouchLogo = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.pelbevio_intouch_logo.png";

        public const string SoloLogo = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.solo_logo.png";
    }
}
