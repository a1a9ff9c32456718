namespace Pelbevio.InTouch.Business.M4A.Presenters
{
  using System.Linq;

  using Pelbevio.InTouch.Contracts.DataAccess;
  using Pelbevio.InTouch.Contracts.ObjectModel;
  using Pelbevio.InTouch.Contracts.Presentation;
  using Pelbevio.Mobile.Common.Business;
  using Pelbevio.Mobile.Contracts.M4A;

  /// <summary>
  /// Presenter for handling m4a tour list.
  /// </summary>
  public class M4ATourListPresenter : M4ATourPresenterBase
  {
    /// <summary>
    /// Reference on m4a tour list interaction.
    /// </summary>
    private readonly ITourInteraction tourInteraction;

    /// <summary>
    /// Initializes a new instance of the <see cref="M4ATourListPresenter"/> class.
    /// </summary>
    /// <param name="interaction">The interaction.</param>
    /// <param name="serviceProvider">The service provider.</param>
    public M4ATourListPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
      : base(interaction, serviceProvider)
    {
      this.tourInteraction = interaction.GetSubInteraction<ITourInteraction>();
      this.tourInteraction.ShowDetails += this.TourInteractionShowDetails;
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
      // The handler is detached before base disposal so the view no longer calls into a disposed
      // presenter.
      this.tourInteraction.ShowDetails -= this.TourInteractionShowDetails;
      base.Dispose(disposing);
    }

    /// <inheritdoc />
    protected override void SynchronizationOccurred()
    {
      // Null while the communication service is not yet bound; in that case the view is not
      // updated at all.
      var communication = this.Communication;
      var tours = communication?.AccessTourData().Select(t => new PresentationTour(t, communication.GetStationStorage(t.Id))).ToList();
      if (tours != null)
      {
        // Tours and their station storages are read here, before the list is handed to the UI
        // thread.
        this.RunOnUiThread(() => this.tourInteraction.Update(tours));
      }
    }

    /// <inheritdoc />
    protected override void FileAdded()
    {
    }

    /// <summary>
    /// Handles tour interaction request show details.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void TourInteractionShowDetails(object sender, TourEventArgs e)
    {
      this.StartInteraction(typeof(IStationInteraction), CreateTourBundle(e.Tour), -1);
    }
  }
}
