/*
 * Abstract presenter base that forwards navigation, result and thread calls to an interaction
 * object and binds services through a provider, naming itself as the connection that receives
 * connect and disconnect callbacks. The constructor subscribes to the interaction's ActivityResult
 * event. Dispose removes that subscription before the subclass cleanup runs, so results reach
 * OnActivityResult only between construction and disposal. Service callbacks arrive through the
 * explicit IM4AServiceConnection members, which log them and then forward them to the abstract
 * overloads that subclasses implement.
 */
using System;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Contracts.M4A;

namespace Pelbevio.Mobile.Common.Business
{
    using Pelbevio.Mobile.Common.Logger;

    public abstract class M4APresenter : IM4APresenter, IDisposable, IM4AServiceConnection
    {
        #region Fields

        private readonly IM4AServiceProvider serviceProvider;

        private readonly IM4AInteraction interaction;

        #endregion

        #region Constructors and Destructors

        protected M4APresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
        {
            this.interaction = interaction;
            this.serviceProvider = serviceProvider;

            // The logger is keyed on the runtime type, so each subclass logs under its own type
            // rather than under M4APresenter.
            Log = LogManager.GetLogger(this.GetType());
            Log.Info(
                $" new instance interaction={interaction} serviceProvider={serviceProvider} presentr {this}");

            // Every instance adds its own handler, including one built by the copying constructor.
            // Dispose is the only place it is removed, so a presenter that is never disposed keeps
            // receiving results and stays referenced by the interaction's event.
            this.interaction.ActivityResult += this.ActivityResultHandler;
        }

        /// <summary>
        /// Shares the given presenter's interaction and service provider and runs the main
        /// constructor, so it gets its own logger and its own ActivityResult subscription. State
        /// held by subclasses is not carried over.
        /// </summary>
        protected M4APresenter(M4APresenter presenter)
            : this(presenter.interaction, presenter.serviceProvider)
        {
        }

        #endregion

        #region Properties

        protected ILog Log { get; }
        #endregion

        #region Public Methods and Operators

        public void Dispose()
        {
            // Unsubscribing before Dispose(true) keeps result events from reaching a subclass
            // while or after it releases its resources.
            this.interaction.ActivityResult -= ActivityResultHandler;
            this.Dispose(true);
            Log.InfoFormat(
                $"Disposed  interaction={interaction} serviceProvider={serviceProvider} presentr {this}");
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The provider receives the presenter as the connection object in BindService and
        /// UnbindService. The real handling is left to the protected abstract overload.
        /// </summary>
        void IM4AServiceConnection.OnServiceDisconnect(Type serviceType, object service)
        {
            Log.DebugFormat("OnServiceDisconnect {0} {1} {2}", this, serviceType, service);
            this.OnServiceDisconnect(serviceType, service);
        }

        void IM4AServiceConnection.OnServiceConnect(Type serviceType, object service)
        {
            Log.DebugFormat("OnServiceConnect {0} {1} {2}", this, serviceType, service);
            this.OnServiceConnect(serviceType, service);
        }

        #endregion

        #region Methods

        protected abstract void Dispose(bool disposing);

        protected void RunOnUiThread(Action action)
        {
            this.interaction.RunOnInteractionThread(action);
        }

        protected T GetSubInteraction<T>()
            where T : class
        {
            return this.interaction.GetSubInteraction<T>();
        }

        protected void ShowSubInteraction(object subInteraction)
        {
            this.interaction.ShowSubInteraction(subInteraction);
        }

        protected void StartInteraction(Type type, object parameter = null, int requestCode = -1)
        {
            this.interaction.StartInteraction(type, parameter, requestCode);
        }

        protected void ShowMainInteraction(bool loggedin)
        {
            this.interaction.ShowMainInteraction(loggedin);
        }

        protected void FinishInteraction()
        {
            this.interaction.FinishInteraction();
        }

        protected void ApplicationQuit()
        {
            this.interaction.ApplicationQuit();
        }

        /// <summary>
        /// Gets the parameter bundle of the interaction.
        /// </summary>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        protected virtual object GetParameterBundle()
        {
            return this.interaction.GetParameterBundle();
        }

        protected void SetResult(object bundle, bool result = true)
        {
            this.interaction.SetResult(bundle, result);
        }

        protected void BindService<T>() where T : class
        {
            Log.DebugFormat("BindService {0} {1}", this, typeof(T));
            this.serviceProvider.BindService<T>(this);
        }

        protected void UnbindService<T>(T service) where T : class
        {
            // The log call is guarded so that any exception it throws, such as one from formatting
            // the service, cannot prevent the unbind below.
            try
            {
                Log.DebugFormat("UnbindService {0} {1} {2}", this, typeof(T), service);
            }
            catch (Exception)
            {
            }

            // A null reference is skipped, so the call then does nothing beyond the log line.
            if (service != null)
            {
                this.serviceProvider.UnbindService<T>(service, this);
            }
        }

        /// <summary>
        /// Does nothing by default. While subscribed, it gets the result flag, request code and
        /// bundle of each ActivityResult event.
        /// </summary>
        protected virtual void OnActivityResult(bool resultCode, int requestCode, object resultBundle)
        {
        }

        protected abstract void OnServiceDisconnect(Type serviceType, object service);

        protected abstract void OnServiceConnect(Type serviceType, object service);

        private void ActivityResultHandler(object sender, ActivityResultEventArgs e)
        {
            this.OnActivityResult(e.ResultCode, e.RequestCode, e.ResultBundle);
        }

        #endregion
    }
}
