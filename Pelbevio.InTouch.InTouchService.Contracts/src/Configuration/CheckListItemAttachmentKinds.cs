namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Defines set of possible checklist item attachment kinds.
	/// </summary>
	[System.Flags]
	public enum CheckListItemAttachmentKinds
	{
		/// <summary>
		/// Flags values are single bits and can be combined, for example 3 allows taking a picture
		/// and picking one from the gallery.
		/// </summary>
		None = 0,
		TakePicture = 1,
		PictureFromGallery = 2,
		AttachDocument = 4,
		ScanDocument = 8,
		Camera = TakePicture,
		Gallery = PictureFromGallery,
		PickPicture = PictureFromGallery,
		PickDocument = AttachDocument,
	}
}
