/*
 * Pairs a configuration for two swap number fields with the values and outcome returned for them.
 * Suffixes 1 and 2 refer to the same field in both classes, and each class carries a station
 * status.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    using Pelbevio.InTouch.InTouchService.Contracts;

    public class SwapNumberConfig
    {
        public string NameOnDevice1 { get; set; }

        public string NameOnDevice2 { get; set; }

        public bool SwapNumberVisible1 { get; set; }

        public bool SwapNumberVisible2 { get; set; }

        public bool FieldRequired1 { get; set; }

        public bool FieldRequired2 { get; set; }

        /// <summary>
        /// A form-wide flag that is kept apart from the per-field FieldRequired1 and
        /// FieldRequired2.
        /// </summary>
        public bool FormMustBeCompleted { get; set; }

        public StationStatus StationStatus { get; set; }
    }

    public class SwapNumberResult
    {
        public string SwapNumberValue1 { get; set; }

        public string SwapNumberValue2 { get; set; }

        public bool Success { get; set; }

        public StationStatus StationStatus { get; set; }
    }
}
