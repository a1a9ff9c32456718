namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Represents file type.
	/// </summary>
	public enum FileType : short
	{
		/// <summary>
		/// Values are explicit and may be stored or sent, so keep them unchanged.
		/// </summary>
		SignatureBackground = 0,
		Signature = 1,
		Document = 2,
		Logfiles = 3,
		CarloDocument = 4,
		CrashFile = 5,
		Report = 6,
		ReportResult = 7,
		ReportPdf = 8,
		ReportAux = 9,

		TextMessageFileFromCarlo = 10,
		TextMessageFileToCarlo = 11,

		/// <summary>
		/// Value 13 is not used; new members must not reuse existing numbers.
		/// </summary>
		ChecklistFile = 12,  // checklist result to be displayed for the user in PDF format (stored in DOCUMENT with GUID = DOCUMENT_GUID)
		Xml = 14,            // file imported to processing engine
		XmlChecklistFile = 15, // xml checklist result in xml format (stored in DOCUMENT with GUID = DOCUMENT_GUID) to be displayed for the user in PDF format
		CustomSignatureBackground = 16,
		LoadingUnitSignature = 17,
		General = 18,
	}
}
