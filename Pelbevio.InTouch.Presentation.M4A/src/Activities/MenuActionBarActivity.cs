/*
 * Base activity that places a MenuFragment in the MenuFragment container and drives it with an
 * M4AMenuPresenter. The fragment is created on first launch and reused after recreation, and
 * GetSubInteraction exposes it for IMenuInteraction. The presenter is created in OnPostCreate and
 * disposed in OnDestroy.
 */
using Android.App;
using Android.OS;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.Fragments;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    public class MenuActionBarActivity : HomeActionBarActivity
    {
        private M4AMenuPresenter menuPresenter;
        private MenuFragment menuFragment;

        /// <summary>
        /// Menu identifier given to a newly created MenuFragment; subclasses override it, and the
        /// default is 0.
        /// </summary>
        protected virtual int ActivityMenuId
        {
            get { return 0; }
        }

        protected override bool HomeButtonAsUp
        {
            get { return true; }
        }

        public override T GetSubInteraction<T>()
        {
            // The check uses exact type equality, so only a request for IMenuInteraction itself
            // returns the fragment; other types go to the base.
            if (typeof(IMenuInteraction) == typeof(T))
            {
                return menuFragment as T;
            }

            return base.GetSubInteraction<T>();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var fragment = FragmentManager.FindFragmentById(Resource.Id.MenuFragment);

            // After recreation the framework restores the fragment, so it is adopted instead of
            // being added twice; a restored fragment keeps its earlier ActivityMenuId.
            if (fragment == null)
            {
                menuFragment = new MenuFragment { ActivityMenuId = ActivityMenuId };
                FragmentManager.BeginTransaction().Add(Resource.Id.MenuFragment, menuFragment).Commit();
            }
            else
            {
                menuFragment = (MenuFragment) fragment;
            }
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Runs after every subclass OnCreate has finished, so menuFragment is already
            // assigned.
            menuPresenter = new M4AMenuPresenter(this, GetServiceProvider());
        }

		protected override void OnDestroy()
        {
            // The presenter is null if OnPostCreate never ran, hence the check.
            if (menuPresenter != null)
            {
                menuPresenter.Dispose();
                menuPresenter = null;
            }

            menuFragment = null;
            base.OnDestroy();
        }
    }
}
