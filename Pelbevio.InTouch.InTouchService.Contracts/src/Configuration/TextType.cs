namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Content kind of a text value.
	/// </summary>
	public enum TextType
	{
		Phone,
		Email,
		String,
		Number,
		WebUrl,
		// The M4A station details' names.
		LinkPhone = Phone,
		LinkEmail = Email,
		LinkHtml = WebUrl,
		LinkAll,
	}
}
