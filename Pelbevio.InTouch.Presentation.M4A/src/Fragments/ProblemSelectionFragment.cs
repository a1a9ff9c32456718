namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Android.App;
    using Android.OS;
    using Android.Views;

    using Pelbevio.InTouch.Contracts.Presentation;

    /// <summary>
    /// The problem selection fragment.
    /// </summary>
    class ProblemSelectionFragment : Fragment, IProblemSelectionInteraction
    {
        #region Fields (2) 

        /// <summary>
        /// The container view.
        /// </summary>
        private View container;

        /// <summary>
        /// The list of the templates to be selected.
        /// </summary>
        private string[] templates;

        #endregion Fields 

        #region Properties (1) 

        /// <summary>
        /// Gets or sets the text to back to the last view.
        /// </summary>
        public string BackText
        {
            get; set;
        }

        #endregion Properties 

        #region Events (3) 

        /// <summary>
        /// The home has been requested.
        /// </summary>
        /// <remarks>
        /// This event is never raised.
        /// </remarks>
        public event EventHandler HomeRequest
        {
            add
            {
                throw new NotSupportedException();
            }

            remove
            {
            }
        }

        /// <summary>
        /// Back to the last view has been requested.
        /// </summary>
        public event EventHandler BackRequest;

        /// <summary>
        /// Some of the templates has been selected.
        /// </summary>
        public event EventHandler<TextSelectedEventArgs> TemplateSelected;

        #endregion Events 

        #region Methods (8) 

        // Public Methods (5) 

        /// <summary>
        /// Called when the fragment is being created.
        /// </summary>
        /// <param name="savedInstanceState">The saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Retain the fragment
            this.RetainInstance = true;
        }

        /// <summary>
        /// Called to the fragment be created.
        /// </summary>
        /// <param name="inflater">The inflater.</param>
        /// <param name="container">The container.</param>
        /// <param name="savedInstanceState">The saved dance state.</param>
        /// <returns>The fragment view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The container is kept as the anchor view for the context menu, since the fragment
            // has no view of its own.
            this.container = container;

            return null;
        }

        /// <summary>
        /// Show the selection to the user.
        /// </summary>
        public void Show()
        {
            if (this.container != null)
            {
                // The view is registered only for the duration of opening, so long presses on the
                // container do not open this menu at other times.
                this.RegisterForContextMenu(this.container);
                this.Activity.OpenContextMenu(this.container);
                this.UnregisterForContextMenu(this.container);
            }
        }

        /// <summary>
        /// Called to create the context menu for the specific view.
        /// </summary>
        /// <param name="menu">The context menu object.</param>
        /// <param name="v">The view.</param>
        /// <param name="menuInfo">The menu information.</param>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            if (v == this.container)
            {
                base.OnCreateContextMenu(menu, v, menuInfo);

                // Update must have been called before Show, or templates is null and this loop
                // throws.
                for (int i = 0; i < this.templates.Length; i++)
                {
                    // Ids start at 1, so template i has item id i + 1. OnContextItemSelected
                    // undoes this offset.
                    menu.Add(0, i + 1, 0, this.templates[i]);
                }
            }
        }

        /// <summary>
        /// Called when the context menu item is selected.
        /// </summary>
        /// <param name="item">The selecte menu item.</param>
        /// <returns>The value indicating wether the selection is handled.</returns>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            // Example: item id 3 selects templates[2]. Ids outside 1..Length are passed on to the
            // base class.
            int templateIndex = item.ItemId - 1;
            if (templateIndex >= 0 && templateIndex < this.templates.GetLength(0))
            {
                if (this.TemplateSelected != null)
                {
                    this.TemplateSelected(this, new TextSelectedEventArgs(this.templates[templateIndex]));
                }

                return true;
            }

            return base.OnContextItemSelected(item);
        }

        /// <summary>
        /// Called when the context menu has been closed.
        /// </summary>
        /// <param name="menu">The closed menu object.</param>
        public void OnContextMenuClosed(IMenu menu)
        {
            if (this.BackRequest != null)
            {
                this.BackRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update the templates.
        /// </summary>
        /// <param name="templatesList">The new templates list.</param>
        public void Update(IEnumerable<string> templatesList)
        {
            // The list is copied into an array, so later changes to the source list do not change
            // the menu.
            this.templates = templatesList.ToArray();
        }

        #endregion Methods 
    }
}
