/*
 * Manages the Firebase push token on Android: it caches a single Google Play services check,
 * initialises a Firebase app from the given options when none is registered, fetches the messaging
 * token and can delete it again. The constructor hands the instance to the static property of the
 * messaging service, so tokens and messages arriving there update Token and raise MessageReceived.
 * Token and message events go out through AdvancedEventHandler.PostEvent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.Gms.Common;
using Android.Gms.Extensions;

using Firebase;
using Firebase.Installations;
using Firebase.Messaging;

using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

#nullable enable

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <inheritdoc cref="IPushNotificationManager" />
    /// <summary>
    /// The PushNotificationsManager
    /// </summary>
    internal sealed class PushNotificationManager : IPushNotificationManager
    {
        /// <summary>
        /// -1 means not checked yet; afterwards the field keeps the result code, with 0 as success,
        /// so later reads of the property return the cached answer without querying again.
        /// </summary>
        private static int isGooglePlayServicesAvailable = -1;

        /// <summary>
        /// Gets the log.
        /// </summary>
        private static ILog Log { get; } = LogManager.GetLogger(typeof(PushNotificationManager));

        /// <summary>
        /// Gets a value indicating whether google play services are available.
        /// </summary>
        private static bool IsGooglePlayServicesAvailable
        {
            get
            {
                if (isGooglePlayServicesAvailable != -1)
                {
                    return isGooglePlayServicesAvailable == 0; // Success
                }

                try
                {
                    using (GoogleApiAvailability availability = new GoogleApiAvailability())
                    {
                        isGooglePlayServicesAvailable = availability.IsGooglePlayServicesAvailable(Android.App.Application.Context);

                        // Success
                        if (isGooglePlayServicesAvailable == ConnectionResult.Success)
                        {
                            return true;
                        }
                        else
                        {
                            Log.Warn("GooglePlayServices not available.");
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("GooglePlayServices not available.", e);
                    // Caching a non-zero code makes later reads return false without retrying the
                    // failed check.
                    isGooglePlayServicesAvailable = 8;
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        public string? Token
        {
            get => token;

            set
            {
                // Only a real change is logged and announced; assigning the same token again, as a
                // refresh with an unchanged value would, raises no event.
                if (token != value)
                {
                    Log.Debug("Token changed new " + value + " old " + token);
                    token = value;
                    AdvancedEventHandler.PostEvent(TokenChanged, this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The message recieved.
        /// </summary>
        public event EventHandler<ValueEventArgs<IPushMessage>>? MessageReceived;

        /// <summary>
        /// The on token changed.
        /// </summary>
        public event EventHandler? TokenChanged;

        private string? token = null;

        /// <inheritdoc cref="PushNotificationManager" />
        public PushNotificationManager()
        {
            // The most recently constructed manager is the one the Firebase service forwards
            // tokens and messages to.
            PushNotificationFirebaseService.PushNotificationManager = this;
        }

        /// <inheritdoc/>
        public async Task TryInitTokenAsync(string applicationId, string apiKey, string databaseUrl, string senderId)
        {
            // A non-blank token skips all Firebase work; a null, empty or whitespace token falls
            // through to a full initialisation.
            if (!string.IsNullOrWhiteSpace(Token))
            {
                return;
            }

            await InitTokenAsync(applicationId, apiKey, databaseUrl, senderId);
        }

        /// <inheritdoc/>
        public async Task InitTokenAsync(string applicationId, string apiKey, string databaseUrl, string senderId)
        {
            if (!IsGooglePlayServicesAvailable)
            {
                return;
            }

            // The work runs on a thread-pool task and catches its own exceptions, so the awaited
            // task completes normally and failures only show in the log.
            await Task.Run(async () =>
            {
                try
                {
                    // The options are used only when no Firebase app is registered yet; an
                    // existing app is reused and the four arguments are then ignored.
                    if (!CheckIfFireBaseAppExists())
                    {
                        Log.Debug("Initialize new app");

                        var app = new FirebaseOptions.Builder()
                                     .SetApplicationId(applicationId)
                                     .SetApiKey(apiKey)
                                     .SetDatabaseUrl(databaseUrl)
                                     .SetGcmSenderId(senderId)
                                     .Build();

                        FirebaseApp.InitializeApp(Android.App.Application.Context, app);
                    }

                    var obj = await FirebaseMessaging.Instance.GetToken();

                    // The result is stored in string form through the setter; a null result sets
                    // Token to null.
                    Token = obj?.ToString();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        /// <inheritdoc/>
        public async Task ClearTokenAsync()
        {
            if (!IsGooglePlayServicesAvailable)
            {
                return;
            }

            try
            {
                // Check if we have a valid token. If not it means no services where started and it was cleaned up previously.
                if (Token != null && CheckIfFireBaseAppExists())
                {
                    Log.Debug(Token);
                    // Token is cleared before the Firebase deletions, so TokenChanged fires even
                    // if a deletion then fails, and a later InitTokenAsync call will request a
                    // token again.
                    Token = null;

                    await FirebaseMessaging.Instance?.DeleteToken();
                    await FirebaseInstallations.Instance?.Delete();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Called when a new Message from Firebase is received.
        /// </summary>
        /// <param name="message">
        /// The message. <see cref="RemoteMessage"/>.
        /// </param>
        public void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug("OnMessageReceived " + Token);
            // The message's data dictionary is turned into an IPushMessage by
            // PushMessage.FromDictionary before subscribers are notified.
            AdvancedEventHandler.PostEvent(MessageReceived, this, new ValueEventArgs<IPushMessage>(PushMessage.FromDictionary(message.Data)));
        }

        private static bool CheckIfFireBaseAppExists()
        {
            try
            {
                var apps = FirebaseApp.GetApps(Android.App.Application.Context);
                // A null list and an empty list both give false, as does any exception below, so
                // callers treat all three alike as no registered app.
                return apps?.Any() == true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }
    }
}
