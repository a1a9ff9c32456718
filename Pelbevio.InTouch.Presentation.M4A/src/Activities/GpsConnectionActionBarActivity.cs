using Android.App;
using Android.OS;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
	/// <summary>
	/// Activities that use the action bar menu for GPS connection
	/// </summary>
	public class GpsConnectionActionBarActivity : HomeActionBarActivity
	{
		/// <summary>
		/// The gps connection presenter
		/// </summary>
		private GpsConnectionPresenter gpsConnectionPresenter;

		/// <summary>
		/// The GPS connection menu
		/// </summary>
		private GpsConnectionMenuFragment gpsConnectionMenuFragment;

		/// <summary>
		/// Gets the sub interaction.
		/// </summary>
		/// <typeparam name="T">
		/// The type of the sub interaction.
		/// </typeparam>
		/// <returns>The sub interaction</returns>
		public override T GetSubInteraction<T>()
		{
			// Routes GPS menu lookups to the fragment; every other interaction type goes to the
			// base class.
			if (typeof(IGpsConnectionMenuInteraction) == typeof(T))
			{
				return this.gpsConnectionMenuFragment as T;
			}

			return base.GetSubInteraction<T>();
		}

		/// <summary>
		/// Called when the activity is starting.
		/// </summary>
		/// <param name="bundle">The <see cref="Bundle" /> that contains data supplied before.</param>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// After recreation the fragment manager has already restored the fragment, so a second
			// one is not added.
			Fragment fragment = this.FragmentManager.FindFragmentById(Resource.Id.GpsConnectionMenuFragment);

			if (fragment == null)
			{
				this.gpsConnectionMenuFragment = new GpsConnectionMenuFragment();

				this.FragmentManager
					.BeginTransaction()
					.Add(Resource.Id.GpsConnectionMenuFragment, this.gpsConnectionMenuFragment)
					.Commit();
			}
			else
			{
				this.gpsConnectionMenuFragment = (GpsConnectionMenuFragment)fragment;
			}
		}

		/// <summary>
		/// Invoked when the activity had been postcreated (is ready to be shown).
		/// </summary>
		/// <param name="savedInstanceState">The saved instance state.</param>
		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			// Created in OnPostCreate, once the fragment is registered, so the presenter can find
			// the GPS sub-interaction; OnDestroy allows for it being null.
			this.gpsConnectionPresenter = new GpsConnectionPresenter(this, this.GetServiceProvider());
		}

		/// <summary>
		/// Called when the activity is destroyed.
		/// </summary>
		protected override void OnDestroy()
		{
			if (this.gpsConnectionPresenter != null)
			{
				this.gpsConnectionPresenter.Dispose();
				this.gpsConnectionPresenter = null;
			}

			// Cleared after the presenter is disposed so the presenter can no longer reach it.
			this.gpsConnectionMenuFragment = null;
			base.OnDestroy();
		}
	}
}
