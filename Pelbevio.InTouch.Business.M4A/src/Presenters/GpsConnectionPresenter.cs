namespace Pelbevio.InTouch.Business.M4A.Presenters
{
  using System;

  using Pelbevio.InTouch.Contracts.DataAccess;
  using Pelbevio.InTouch.Contracts.Presentation;
  using Pelbevio.Mobile.Common.Business;
  using Pelbevio.Mobile.Contracts;
  using Pelbevio.Mobile.Contracts.M4A;

  /// <summary>
  /// The gps connection presenter.
  /// </summary>
  public class GpsConnectionPresenter : M4APresenter
  {
    /// <summary>
    /// The gps connection menu interaction.
    /// </summary>
    private IGpsConnectionMenuInteraction gpsConnectionMenuInteraction;

    /// <summary>
    /// The gps provider.
    /// </summary>
    private IGps gpsProvider;

    /// <summary>
    /// The communication service.
    /// </summary>
    private IInternetCommunication internetCommunication;

    /// <summary>
    /// Initializes a new instance of the <see cref="GpsConnectionPresenter"/> class.
    /// </summary>
    /// <param name="interaction">
    /// The interaction.
    /// </param>
    /// <param name="serviceProvider">
    /// The service Provider.
    /// </param>
    public GpsConnectionPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
      : base(interaction, serviceProvider)
    {
      // The menu sub-interaction may be missing; every handler below checks for null before
      // touching it.
      this.gpsConnectionMenuInteraction = interaction.GetSubInteraction<IGpsConnectionMenuInteraction>();
      if (this.gpsConnectionMenuInteraction != null)
      {
        this.gpsConnectionMenuInteraction.OptionsRequest += this.MenuInteractionOptionsRequest;
      }

      // Services connect asynchronously; the fields are set only in OnServiceConnect, so until
      // then they stay null.
      this.BindService<IInternetCommunication>();
      this.BindService<IGps>();
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
      // The handler is removed and the reference cleared, so UI callbacks still queued afterwards
      // find null and do nothing.
      if (this.gpsConnectionMenuInteraction != null)
      {
        this.gpsConnectionMenuInteraction.OptionsRequest -= this.MenuInteractionOptionsRequest;
        this.gpsConnectionMenuInteraction = null;
      }

      this.UnbindService(this.internetCommunication);
      this.UnbindService(this.gpsProvider);
    }

    /// <inheritdoc />
    protected override void OnServiceConnect(Type serviceType, object service)
    {
      if (typeof(IInternetCommunication) == serviceType && service != null)
      {
        this.internetCommunication = (IInternetCommunication)service;
        this.internetCommunication.SynchronizationOccurred += this.CommunicationSynchronizationOccurred;
        this.internetCommunication.SynchronizationFailed += this.CommunicationSynchronizationFailed;
        // Called once right away so the menu shows the current connection state without waiting
        // for the first synchronization.
        this.CommunicationSynchronizationOccurred(null, EventArgs.Empty);
        return;
      }

      if (typeof(IGps) == serviceType && service != null)
      {
        this.gpsProvider = (IGps)service;
        this.gpsProvider.GpsStateChanged += this.GpsStateChanged;
        // Same initial refresh for the GPS state; the handler ignores its arguments, so passing
        // null is harmless.
        this.GpsStateChanged(null, null);
      }
    }

    /// <inheritdoc />
    protected override void OnServiceDisconnect(Type serviceType, object service)
    {
      if (typeof(IInternetCommunication) == serviceType && service != null)
      {
        this.internetCommunication.SynchronizationOccurred -= this.CommunicationSynchronizationOccurred;
        this.internetCommunication.SynchronizationFailed -= this.CommunicationSynchronizationFailed;
      }
      else if (typeof(IGps) == serviceType && service != null)
      {
        this.gpsProvider.GpsStateChanged -= this.GpsStateChanged;
      }
    }

    /// <summary>
    /// The communcation synchronization occurred.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event args.
    /// </param>
    private void CommunicationSynchronizationOccurred(object sender, EventArgs e)
    {
      // The menu is updated only after a configuration is available; the failure handler below
      // does not check this.
      if (this.internetCommunication?.AccessConfiguration() != null)
      {
        this.RunOnUiThread(
          () =>
            {
              if (this.gpsConnectionMenuInteraction != null)
              {
                this.gpsConnectionMenuInteraction.ComunicationProblem = this.internetCommunication.Offline;
              }
            });
      }
    }

    /// <summary>
    /// The communication synchronization failed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event args.
    /// </param>
    private void CommunicationSynchronizationFailed(object sender, EventArgs e)
    {
      this.RunOnUiThread(
        () =>
          {
            if (this.gpsConnectionMenuInteraction != null)
            {
              this.gpsConnectionMenuInteraction.ComunicationProblem = this.internetCommunication.Offline;
            }
          });
    }

    /// <summary>
    /// The gps state changed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event args.
    /// </param>
    private void GpsStateChanged(object sender, GpsStateChangedEventArgs e)
    {
      this.RunOnUiThread(
        () =>
          {
            if (this.gpsConnectionMenuInteraction != null)
            {
              // GPS counts as a problem both when it is disabled and when its state has not been
              // verified yet.
              this.gpsConnectionMenuInteraction.GpsProblem = this.gpsProvider.GpsState == GpsState.Disabled
                                                             || this.gpsProvider.GpsState == GpsState.NotVerified;
            }
          });
    }

    /// <summary>
    /// The menu interaction options request.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event args.
    /// </param>
    private void MenuInteractionOptionsRequest(object sender, EventArgs e)
    {
      // No parameters are passed and -1 as the request code, so no result from the options screen
      // comes back to this presenter.
      this.StartInteraction(typeof(IOptionsInteraction), null, -1);
    }
  }
}
