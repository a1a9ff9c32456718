namespace Pelbevio.InTouch.XForms.AppResources.Properties {
    
    
    /// <summary>
    ///   Een sterk getypte resourceklasse om gelokaliseerde tekenreeksen, enz. te zoeken.
    /// </summary>
    // Deze class is automatisch gegenereerd door de klasse StronglyTypedResourceBuilder
    // door gebruik te maken van een tool zoals ResGen of Visual Studio.
    // Als u een lid wilt toevoegen of verwijderen, bewerkt u het .ResX-bestand en
    // voert u ResGen opnieuw uit met de optie /str, of bouwt u uw VS-project opnieuw.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class PdfViewerStrings_nl {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PdfViewerStrings_nl() {
        }
        
        /// <summary>
        ///   Retourneert de in de cache opgeslagen ResourceManager-instantie die wordt gebruikt door deze klasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelbevio.InTouch.XForms.AppResources.Properties.PdfViewerStrings_nl", global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(PdfViewerStrings_nl)).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overschrijft de eigenschap CurrentUICulture van de huidige thread voor alle
        ///   resourcezoekacties die worden uitgevoerd door deze sterk getypeerde resourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string annotation_date_string {
            get {
                return ResourceManager.GetString("annotation_date_string", resourceCulture);
            }
        }
        
        public static string attachments__title {
            get {
                return ResourceManager.GetString("attachments__title", resourceCulture);
            }
        }
        
        public static string attachments_label {
            get {
                return ResourceManager.GetString("attachments_label", resourceCulture);
            }
        }
        
        public static string bookmark__title {
            get {
                return ResourceManager.GetString("bookmark__title", resourceCulture);
            }
        }
        
        public static string bookmark_label {
            get {
                return ResourceManager.GetString("bookmark_label", resourceCulture);
            }
        }
        
        public static string cursor_hand_tool__title {
            get {
                return ResourceManager.GetString("cursor_hand_tool__title", resourceCulture);
            }
        }
        
        public static string cursor_hand_tool_label {
            get {
                return ResourceManager.GetString("cursor_hand_tool_label", resourceCulture);
            }
        }
        
        public static string cursor_text_select_tool__title {
            get {
                return ResourceManager.GetString("cursor_text_select_tool__title", resourceCulture);
            }
        }
        
        public static string cursor_text_select_tool_label {
            get {
                return ResourceManager.GetString("cursor_text_select_tool_label", resourceCulture);
            }
        }
        
        public static string document_colors_not_allowed {
            get {
                return ResourceManager.GetString("document_colors_not_allowed", resourceCulture);
            }
        }
        
        public static string document_outline__title {
            get {
                return ResourceManager.GetString("document_outline__title", resourceCulture);
            }
        }
        
        public static string document_outline_label {
            get {
                return ResourceManager.GetString("document_outline_label", resourceCulture);
            }
        }
        
        public static string document_properties__title {
            get {
                return ResourceManager.GetString("document_properties__title", resourceCulture);
            }
        }
        
        public static string document_properties_author {
            get {
                return ResourceManager.GetString("document_properties_author", resourceCulture);
            }
        }
        
        public static string document_properties_close {
            get {
                return ResourceManager.GetString("document_properties_close", resourceCulture);
            }
        }
        
        public static string document_properties_creation_date {
            get {
                return ResourceManager.GetString("document_properties_creation_date", resourceCulture);
            }
        }
        
        public static string document_properties_creator {
            get {
                return ResourceManager.GetString("document_properties_creator", resourceCulture);
            }
        }
        
        public static string document_properties_date_string {
            get {
                return ResourceManager.GetString("document_properties_date_string", resourceCulture);
            }
        }
        
        public static string document_properties_file_name {
            get {
                return ResourceManager.GetString("document_properties_file_name", resourceCulture);
            }
        }
        
        public static string document_properties_file_size {
            get {
                return ResourceManager.GetString("document_properties_file_size", resourceCulture);
            }
        }
        
        public static string document_properties_kb {
            get {
                return ResourceManager.GetString("document_properties_kb", resourceCulture);
            }
        }
        
        public static string document_properties_keywords {
            get {
                return ResourceManager.GetString("document_properties_keywords", resourceCulture);
            }
        }
        
        public static string document_properties_label {
            get {
                return ResourceManager.GetString("document_properties_label", resourceCulture);
            }
        }
        
        public static string document_properties_linearized {
            get {
                return ResourceManager.GetString("document_properties_linearized", resourceCulture);
            }
        }
        
        public static string document_properties_linearized_no {
            get {
                return ResourceManager.GetString("document_properties_linearized_no", resourceCulture);
            }
        }
        
        public static string document_properties_linearized_yes {
            get {
                return ResourceManager.GetString("document_properties_linearized_yes", resourceCulture);
            }
        }
        
        public static string document_properties_mb {
            get {
                return ResourceManager.GetString("document_properties_mb", resourceCulture);
            }
        }
        
        public static string document_properties_modification_date {
            get {
                return ResourceManager.GetString("document_properties_modification_date", resourceCulture);
            }
        }
        
        public static string document_properties_page_count {
            get {
                return ResourceManager.GetString("document_properties_page_count", resourceCulture);
            }
        }
        
        public static string document_properties_page_size {
            get {
                return ResourceManager.GetString("document_properties_page_size", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_dimension_name_string {
            get {
                return ResourceManager.GetString("document_properties_page_size_dimension_name_string", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_dimension_string {
            get {
                return ResourceManager.GetString("document_properties_page_size_dimension_string", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_name_a3 {
            get {
                return ResourceManager.GetString("document_properties_page_size_name_a3", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_name_a4 {
            get {
                return ResourceManager.GetString("document_properties_page_size_name_a4", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_name_legal {
            get {
                return ResourceManager.GetString("document_properties_page_size_name_legal", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_name_letter {
            get {
                return ResourceManager.GetString("document_properties_page_size_name_letter", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_orientation_landscape {
            get {
                return ResourceManager.GetString("document_properties_page_size_orientation_landscape", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_orientation_portrait {
            get {
                return ResourceManager.GetString("document_properties_page_size_orientation_portrait", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_unit_inches {
            get {
                return ResourceManager.GetString("document_properties_page_size_unit_inches", resourceCulture);
            }
        }
        
        public static string document_properties_page_size_unit_millimeters {
            get {
                return ResourceManager.GetString("document_properties_page_size_unit_millimeters", resourceCulture);
            }
        }
        
        public static string document_properties_producer {
            get {
                return ResourceManager.GetString("document_properties_producer", resourceCulture);
            }
        }
        
        public static string document_properties_subject {
            get {
                return ResourceManager.GetString("document_properties_subject", resourceCulture);
            }
        }
        
        public static string document_properties_title {
            get {
                return ResourceManager.GetString("document_properties_title", resourceCulture);
            }
        }
        
        public static string document_properties_version {
            get {
                return ResourceManager.GetString("document_properties_version", resourceCulture);
            }
        }
        
        public static string download__title {
            get {
                return ResourceManager.GetString("download__title", resourceCulture);
            }
        }
        
        public static string download_label {
            get {
                return ResourceManager.GetString("download_label", resourceCulture);
            }
        }
        
        public static string error_close {
            get {
                return ResourceManager.GetString("error_close", resourceCulture);
            }
        }
        
        public static string error_file {
            get {
                return ResourceManager.GetString("error_file", resourceCulture);
            }
        }
        
        public static string error_less_info {
            get {
                return ResourceManager.GetString("error_less_info", resourceCulture);
            }
        }
        
        public static string error_line {
            get {
                return ResourceManager.GetString("error_line", resourceCulture);
            }
        }
        
        public static string error_message {
            get {
                return ResourceManager.GetString("error_message", resourceCulture);
            }
        }
        
        public static string error_more_info {
            get {
                return ResourceManager.GetString("error_more_info", resourceCulture);
            }
        }
        
        public static string error_stack {
            get {
                return ResourceManager.GetString("error_stack", resourceCulture);
            }
        }
        
        public static string error_version_info {
            get {
                return ResourceManager.GetString("error_version_info", resourceCulture);
            }
        }
        
        public static string find_entire_word_label {
            get {
                return ResourceManager.GetString("find_entire_word_label", resourceCulture);
            }
        }
        
        public static string find_highlight {
            get {
                return ResourceManager.GetString("find_highlight", resourceCulture);
            }
        }
        
        public static string find_input__placeholder {
            get {
                return ResourceManager.GetString("find_input__placeholder", resourceCulture);
            }
        }
        
        public static string find_input__title {
            get {
                return ResourceManager.GetString("find_input__title", resourceCulture);
            }
        }
        
        public static string find_match_case_label {
            get {
                return ResourceManager.GetString("find_match_case_label", resourceCulture);
            }
        }
        
        public static string find_match_count {
            get {
                return ResourceManager.GetString("find_match_count", resourceCulture);
            }
        }
        
        public static string find_match_count_few_ {
            get {
                return ResourceManager.GetString("find_match_count[few]", resourceCulture);
            }
        }
        
        public static string find_match_count_limit {
            get {
                return ResourceManager.GetString("find_match_count_limit", resourceCulture);
            }
        }
        
        public static string find_match_count_limit_few_ {
            get {
                return ResourceManager.GetString("find_match_count_limit[few]", resourceCulture);
            }
        }
        
        public static string find_match_count_limit_many_ {
            get {
                return ResourceManager.GetString("find_match_count_limit[many]", resourceCulture);
            }
        }
        
        public static string find_match_count_limit_one_ {
            get {
                return ResourceManager.GetString("find_match_count_limit[one]", resourceCulture);
            }
        }
        
        public static string find_match_count_limit_other_ {
            get {
                return ResourceManager.GetString("find_match_count_limit[other]", resourceCulture);
            }
        }
        
        public static string find_match_count_limit_two_ {
            get {
                return ResourceManager.GetString("find_match_count_limit[two]", resourceCulture);
            }
        }
        
        public static string find_match_count_limit_zero_ {
            get {
                return ResourceManager.GetString("find_match_count_limit[zero]", resourceCulture);
            }
        }
        
        public static string find_match_count_many_ {
            get {
                return ResourceManager.GetString("find_match_count[many]", resourceCulture);
            }
        }
        
        public static string find_match_count_one_ {
            get {
                return ResourceManager.GetString("find_match_count[one]", resourceCulture);
            }
        }
        
        public static string find_match_count_other_ {
            get {
                return ResourceManager.GetString("find_match_count[other]", resourceCulture);
            }
        }
        
        public static string find_match_count_two_ {
            get {
                return ResourceManager.GetString("find_match_count[two]", resourceCulture);
            }
        }
        
        public static string find_next__title {
            get {
                return ResourceManager.GetString("find_next__title", resourceCulture);
            }
        }
        
        public static string find_next_label {
            get {
                return ResourceManager.GetString("find_next_label", resourceCulture);
            }
        }
        
        public static string find_not_found {
            get {
                return ResourceManager.GetString("find_not_found", resourceCulture);
            }
        }
        
        public static string find_previous__title {
            get {
                return ResourceManager.GetString("find_previous__title", resourceCulture);
            }
        }
        
        public static string find_previous_label {
            get {
                return ResourceManager.GetString("find_previous_label", resourceCulture);
            }
        }
        
        public static string find_reached_bottom {
            get {
                return ResourceManager.GetString("find_reached_bottom", resourceCulture);
            }
        }
        
        public static string find_reached_top {
            get {
                return ResourceManager.GetString("find_reached_top", resourceCulture);
            }
        }
        
        public static string findbar__title {
            get {
                return ResourceManager.GetString("findbar__title", resourceCulture);
            }
        }
        
        public static string findbar_label {
            get {
                return ResourceManager.GetString("findbar_label", resourceCulture);
            }
        }
        
        public static string first_page__label {
            get {
                return ResourceManager.GetString("first_page__label", resourceCulture);
            }
        }
        
        public static string first_page__title {
            get {
                return ResourceManager.GetString("first_page__title", resourceCulture);
            }
        }
        
        public static string first_page_label {
            get {
                return ResourceManager.GetString("first_page_label", resourceCulture);
            }
        }
        
        public static string invalid_file_error {
            get {
                return ResourceManager.GetString("invalid_file_error", resourceCulture);
            }
        }
        
        public static string last_page__label {
            get {
                return ResourceManager.GetString("last_page__label", resourceCulture);
            }
        }
        
        public static string last_page__title {
            get {
                return ResourceManager.GetString("last_page__title", resourceCulture);
            }
        }
        
        public static string last_page_label {
            get {
                return ResourceManager.GetString("last_page_label", resourceCulture);
            }
        }
        
        public static string loading_error {
            get {
                return ResourceManager.GetString("loading_error", resourceCulture);
            }
        }
        
        public static string loading_error_indicator {
            get {
                return ResourceManager.GetString("loading_error_indicator", resourceCulture);
            }
        }
        
        public static string missing_file_error {
            get {
                return ResourceManager.GetString("missing_file_error", resourceCulture);
            }
        }
        
        public static string next__title {
            get {
                return ResourceManager.GetString("next__title", resourceCulture);
            }
        }
        
        public static string next_label {
            get {
                return ResourceManager.GetString("next_label", resourceCulture);
            }
        }
        
        public static string of_pages {
            get {
                return ResourceManager.GetString("of_pages", resourceCulture);
            }
        }
        
        public static string open_file__title {
            get {
                return ResourceManager.GetString("open_file__title", resourceCulture);
            }
        }
        
        public static string open_file_label {
            get {
                return ResourceManager.GetString("open_file_label", resourceCulture);
            }
        }
        
        public static string page__title {
            get {
                return ResourceManager.GetString("page__title", resourceCulture);
            }
        }
        
        public static string page_canvas {
            get {
                return ResourceManager.GetString("page_canvas", resourceCulture);
            }
        }
        
        public static string page_of_pages {
            get {
                return ResourceManager.GetString("page_of_pages", resourceCulture);
            }
        }
        
        public static string page_rotate_ccw__label {
            get {
                return ResourceManager.GetString("page_rotate_ccw__label", resourceCulture);
            }
        }
        
        public static string page_rotate_ccw__title {
            get {
                return ResourceManager.GetString("page_rotate_ccw__title", resourceCulture);
            }
        }
        
        public static string page_rotate_ccw_label {
            get {
                return ResourceManager.GetString("page_rotate_ccw_label", resourceCulture);
            }
        }
        
        public static string page_rotate_cw__label {
            get {
                return ResourceManager.GetString("page_rotate_cw__label", resourceCulture);
            }
        }
        
        public static string page_rotate_cw__title {
            get {
                return ResourceManager.GetString("page_rotate_cw__title", resourceCulture);
            }
        }
        
        public static string page_rotate_cw_label {
            get {
                return ResourceManager.GetString("page_rotate_cw_label", resourceCulture);
            }
        }
        
        public static string page_scale_actual {
            get {
                return ResourceManager.GetString("page_scale_actual", resourceCulture);
            }
        }
        
        public static string page_scale_auto {
            get {
                return ResourceManager.GetString("page_scale_auto", resourceCulture);
            }
        }
        
        public static string page_scale_fit {
            get {
                return ResourceManager.GetString("page_scale_fit", resourceCulture);
            }
        }
        
        public static string page_scale_percent {
            get {
                return ResourceManager.GetString("page_scale_percent", resourceCulture);
            }
        }
        
        public static string page_scale_width {
            get {
                return ResourceManager.GetString("page_scale_width", resourceCulture);
            }
        }
        
        public static string password_cancel {
            get {
                return ResourceManager.GetString("password_cancel", resourceCulture);
            }
        }
        
        public static string password_invalid {
            get {
                return ResourceManager.GetString("password_invalid", resourceCulture);
            }
        }
        
        public static string password_label {
            get {
                return ResourceManager.GetString("password_label", resourceCulture);
            }
        }
        
        public static string password_ok {
            get {
                return ResourceManager.GetString("password_ok", resourceCulture);
            }
        }
        
        public static string presentation_mode__title {
            get {
                return ResourceManager.GetString("presentation_mode__title", resourceCulture);
            }
        }
        
        public static string presentation_mode_label {
            get {
                return ResourceManager.GetString("presentation_mode_label", resourceCulture);
            }
        }
        
        public static string previous__title {
            get {
                return ResourceManager.GetString("previous__title", resourceCulture);
            }
        }
        
        public static string previous_label {
            get {
                return ResourceManager.GetString("previous_label", resourceCulture);
            }
        }
        
        public static string print__title {
            get {
                return ResourceManager.GetString("print__title", resourceCulture);
            }
        }
        
        public static string print_label {
            get {
                return ResourceManager.GetString("print_label", resourceCulture);
            }
        }
        
        public static string print_progress_close {
            get {
                return ResourceManager.GetString("print_progress_close", resourceCulture);
            }
        }
        
        public static string print_progress_message {
            get {
                return ResourceManager.GetString("print_progress_message", resourceCulture);
            }
        }
        
        public static string print_progress_percent {
            get {
                return ResourceManager.GetString("print_progress_percent", resourceCulture);
            }
        }
        
        public static string printing_not_ready {
            get {
                return ResourceManager.GetString("printing_not_ready", resourceCulture);
            }
        }
        
        public static string printing_not_supported {
            get {
                return ResourceManager.GetString("printing_not_supported", resourceCulture);
            }
        }
        
        public static string rendering_error {
            get {
                return ResourceManager.GetString("rendering_error", resourceCulture);
            }
        }
        
        public static string scroll_horizontal__title {
            get {
                return ResourceManager.GetString("scroll_horizontal__title", resourceCulture);
            }
        }
        
        public static string scroll_horizontal_label {
            get {
                return ResourceManager.GetString("scroll_horizontal_label", resourceCulture);
            }
        }
        
        public static string scroll_vertical__title {
            get {
                return ResourceManager.GetString("scroll_vertical__title", resourceCulture);
            }
        }
        
        public static string scroll_vertical_label {
            get {
                return ResourceManager.GetString("scroll_vertical_label", resourceCulture);
            }
        }
        
        public static string scroll_wrapped__title {
            get {
                return ResourceManager.GetString("scroll_wrapped__title", resourceCulture);
            }
        }
        
        public static string scroll_wrapped_label {
            get {
                return ResourceManager.GetString("scroll_wrapped_label", resourceCulture);
            }
        }
        
        public static string spread_even__title {
            get {
                return ResourceManager.GetString("spread_even__title", resourceCulture);
            }
        }
        
        public static string spread_even_label {
            get {
                return ResourceManager.GetString("spread_even_label", resourceCulture);
            }
        }
        
        public static string spread_none__title {
            get {
                return ResourceManager.GetString("spread_none__title", resourceCulture);
            }
        }
        
        public static string spread_none_label {
            get {
                return ResourceManager.GetString("spread_none_label", resourceCulture);
            }
        }
        
        public static string spread_odd__title {
            get {
                return ResourceManager.GetString("spread_odd__title", resourceCulture);
            }
        }
        
        public static string spread_odd_label {
            get {
                return ResourceManager.GetString("spread_odd_label", resourceCulture);
            }
        }
        
        public static string text_annotation_type__alt {
            get {
                return ResourceManager.GetString("text_annotation_type__alt", resourceCulture);
            }
        }
        
        public static string thumb_page_canvas {
            get {
                return ResourceManager.GetString("thumb_page_canvas", resourceCulture);
            }
        }
        
        public static string thumb_page_title {
            get {
                return ResourceManager.GetString("thumb_page_title", resourceCulture);
            }
        }
        
        public static string thumbs__title {
            get {
                return ResourceManager.GetString("thumbs__title", resourceCulture);
            }
        }
        
        public static string thumbs_label {
            get {
                return ResourceManager.GetString("thumbs_label", resourceCulture);
            }
        }
        
        public static string toggle_sidebar__title {
            get {
                return ResourceManager.GetString("toggle_sidebar__title", resourceCulture);
            }
        }
        
        public static string toggle_sidebar_label {
            get {
                return ResourceManager.GetString("toggle_sidebar_label", resourceCulture);
            }
        }
        
        public static string toggle_sidebar_notification__title {
            get {
                return ResourceManager.GetString("toggle_sidebar_notification__title", resourceCulture);
            }
        }
        
        public static string tools__title {
            get {
                return ResourceManager.GetString("tools__title", resourceCulture);
            }
        }
        
        public static string tools_label {
            get {
                return ResourceManager.GetString("tools_label", resourceCulture);
            }
        }
        
        public static string unexpected_response_error {
            get {
                return ResourceManager.GetString("unexpected_response_error", resourceCulture);
            }
        }
        
        public static string web_fonts_disabled {
            get {
                return ResourceManager.GetString("web_fonts_disabled", resourceCulture);
            }
        }
        
        public static string zoom__title {
            get {
                return ResourceManager.GetString("zoom__title", resourceCulture);
            }
        }
        
        public static string zoom_in__title {
            get {
                return ResourceManager.GetString("zoom_in__title", resourceCulture);
            }
        }
        
        public static string zoom_in_label {
            get {
                return ResourceManager.GetString("zoom_in_label", resourceCulture);
            }
        }
        
        public static string zoom_out__title {
            get {
                return ResourceManager.GetString("zoom_out__title", resourceCulture);
            }
        }
        
        public static string zoom_out_label {
            get {
                return ResourceManager.GetString("zoom_out_label", resourceCulture);
            }
        }
    }
}
