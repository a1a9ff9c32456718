using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
	/// <inheritdoc />
	/// <summary>
	///   Firebase Cloud Messaging specific settings.
	/// </summary>
	public sealed class PushNotificationSettings : IPushNotificationSettings
	{
		/// <summary>
		///   Application ID, can be found in the Firebase App settings.
		/// </summary>
#pragma warning disable SA1310 // Field names should not contain underscore
		public const string DefaultApplicationId = "YOUR_FIREBASE_APPLICATION_ID";

		/// <summary>
		///   API key, can be found in the Firebase App settings.
		/// </summary>
		public const string DefaultApiKey = "YOUR_FIREBASE_API_KEY";

		/// <summary>
		///   InTouch takes this as a part of the URL to the Database.
		/// </summary>
		public const string DefaultDatabaseUrl = "https://push-project.example";

		/// <summary>
		///   Project Number. Can be found in the "Cloud Messaging" Firebase sub-menu.
		/// </summary>
		public const string DefaultSenderId = "YOUR_FIREBASE_SENDER_ID";

		/// <summary>
		///   Initializes a new instance of the <see cref = "PushNotificationSettings" /> class.
		/// </summary>
		public PushNotificationSettings()
		{
			// Each property starts from the placeholder constants, so a settings object that is
			// never filled in still has non-null values. Code that detects real configuration must
			// compare against these defaults, not against null.
			ApplicationId = DefaultApplicationId;
			ApiKey = DefaultApiKey;
			DatabaseUrl = DefaultDatabaseUrl;
			SenderId = DefaultSenderId;
		}

		/// <inheritdoc />
		public string Token { get; set; }

		/// <inheritdoc />
		public string ApplicationId { get; set; }

		/// <inheritdoc />
		public string ApiKey { get; set; }

		/// <inheritdoc />
		public string DatabaseUrl { get; set; }

		/// <inheritdoc />
		public string SenderId { get; set; }
	}
}
