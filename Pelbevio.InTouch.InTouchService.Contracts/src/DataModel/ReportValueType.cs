namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Types of report values.
    /// </summary>
    public enum ReportValueType
    {
        /// <summary>
        /// Values are explicit because the numbers are what gets stored and sent; renumbering
        /// breaks existing data.
        /// </summary>
        String = 0,
        File = 1,
        CurrentDate = 2,
        CurrentTime = 3,
        CurrentDateTime = 4,
        DevicePhoneNumber = 5,
        Attachment = 6,
        Count = 7,
        Barcode = 8,
        // The M4A app's names (009 ReportStorage); ImageUnique is an image kept once per report.
        Date = CurrentDate,
        Time = CurrentTime,
        DateTime = CurrentDateTime,
        PhoneNumber = DevicePhoneNumber,
        Image = File,
        ImageUnique = 9,
    }
}
