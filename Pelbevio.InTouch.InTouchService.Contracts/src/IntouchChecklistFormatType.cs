namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Format in which a checklist is processed.
	/// </summary>
	public enum IntouchChecklistFormatType
	{
		/// <summary>
		/// Values are explicit and may be stored, so keep them unchanged.
		/// </summary>
		Textmessage = 0,
		XmlFile = 1,
		Dataset = 2,
		UpdateBusinessObject = 3,
		Form = Dataset,
		Xml = XmlFile,
		JsonAndXmlBase64Encoded = UpdateBusinessObject,
	}
}
