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
		MessageAttachment = 19,
		ChecklistPhoto = 20,
		PositionPicture = 21,
		ActionConfirmation = 22,
		LoadingUnitsPhoto = 23,
		ArchiveDocument = 24,
		DocumentGW = 25,
		CarloHistory = 26,
		Settings = 27,
		ChatAudio = 28,
		ChatPhoto = 29,
		VehicleReportPhoto = 30,
		AccountLogo = 31,
		Logo = 32,
		Map = 33,
		DownloadedPriceTicketPDF = 34,
		ClientDependency = 35,
		ClaimPicture = 36,
		GroundCondition = 37,
		ReimbursementClaim = 38,
		ReimbursementSignature = 39,
		MetroMapChange = 40,
		ClientRoute = 41,
		RouteToDelete = 42,
		VehicleTid = 43,
		Damage = 44,
		CarrierDamageAvisation = 45,
		GlobalBackground = 46,
		SignGlobalBackground = 47,
		MESSAGE = 48,
		SIGNATURE_BACKGROUND_JPEG = SignatureBackground,
		Logfile = Logfiles,
		Log = Logfiles,
		TraceLog = Logfiles,
		CrashLog = CrashFile,
		Sign = Signature,
		SignatureFile = Signature,
		Sketch = Signature,
		Carlo = CarloDocument,
		TourDocument = Document,
		// Station photos must reach the company files (FileStorage) that the stop details show.
		Picture = TourDocument,
		LoadingUnitReportSignature = LoadingUnitSignature,
		XmlData = XmlChecklistFile,
		Attachment = MessageAttachment,
		File = ChecklistPhoto,
	}
}
