namespace Pelbevio.InTouch.Business.M4A.Presenters
{
  using System;
  using System.Linq;

  using Pelbevio.InTouch.Contracts.DataAccess;
  using Pelbevio.InTouch.Contracts.Presentation;
  using Pelbevio.InTouch.InTouchService.Contracts;
  using Pelbevio.Mobile.Contracts.M4A;

  /// <summary>
  /// Loading units presenter.
  /// </summary>
  public class LoadingUnitsPresenter : M4ATourPresenterBase
  {
    /// <summary>
    /// The loading units interaction.
    /// </summary>
    private readonly ILoadingUnitsInteraction loadingUnitsInteraction;

    /// <summary>
    /// The loading units storage.
    /// </summary>
    private ILoadingUnitsStorage loadingUnitsStorage;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoadingUnitsPresenter" /> class.
    /// </summary>
    /// <param name="interaction">The interaction.</param>
    /// <param name="serviceProvider">The service provider.</param>
    public LoadingUnitsPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
      : base(interaction, serviceProvider)
    {
      this.loadingUnitsInteraction = interaction.GetSubInteraction<ILoadingUnitsInteraction>();
      // Unlike the other presenters, the sub-interaction is used here without a null check.
      this.loadingUnitsInteraction.OkRequest += this.LoadingUnitsInteractionOkRequest;
    }

    /// <summary>
    /// Method used to get the loading units storage.
    /// </summary>
    protected ILoadingUnitsStorage LoadingUnitsStorage
    {
      get
      {
        // The storage is created lazily once a station is known, and cached afterwards; without a
        // station it stays null.
        if (this.loadingUnitsStorage == null && this.Station != null)
        {
          this.loadingUnitsStorage = this.Communication.GetLoadingUnitsStorage(this.Station.Id);
        }

        return this.loadingUnitsStorage;
      }
    }

    /// <summary>
    /// Handles synchronization occurs.
    /// </summary>
    protected override void SynchronizationOccurred()
    {
    }

    /// <summary>
    /// Handles file added.
    /// </summary>
    protected override void FileAdded()
    {
    }

    /// <summary>
    /// The on service connect.
    /// </summary>
    /// <param name="serviceType">
    /// The service type.
    /// </param>
    /// <param name="service">
    /// The service.
    /// </param>
    protected override void OnServiceConnect(Type serviceType, object service)
    {
      base.OnServiceConnect(serviceType, service);

      if (typeof(IInternetCommunication) == serviceType && this.Communication != null && this.Station != null)
      {
        // The list is copied so the stored given and taken values are set on these items before
        // they go to the view.
        var loadingUnits = this.Station.LoadingUnits.ToList();

        foreach (var loadingUnit in loadingUnits)
        {
          loadingUnit.Given = this.LoadingUnitsStorage.GetLoadingUnitGiven(loadingUnit);
          loadingUnit.Taken = this.LoadingUnitsStorage.GetLoadingUnitTaken(loadingUnit);
        }

        this.loadingUnitsInteraction.SetLoadingUnits(loadingUnits);
      }
    }

    /// <summary>
    /// Handles OK request.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void LoadingUnitsInteractionOkRequest(object sender, EventArgs e)
    {
      foreach (var loadingUnit in this.loadingUnitsInteraction.GetLoadingUnits())
      {
        // Only values the user entered are written; null amounts leave the stored value as it was.
        if (loadingUnit.Given.HasValue)
        {
          this.LoadingUnitsStorage.SetLoadingUnitGiven(loadingUnit, loadingUnit.Given.Value);
        }

        if (loadingUnit.Taken.HasValue)
        {
          this.LoadingUnitsStorage.SetLoadingUnitTaken(loadingUnit, loadingUnit.Taken.Value);
        }
      }

      this.LoadingUnitsStorage.Save();

      // The station status is set only after the storage has been saved.
      this.Communication.SetStationStatus(this.Station, StationStatus.LoadingUnits, null, null, null, null);
    }
  }
}
