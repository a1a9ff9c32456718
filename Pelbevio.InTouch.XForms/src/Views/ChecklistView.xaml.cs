/*
 * Builds the visual tree of a checklist from the bound view model. Whenever the binding context
 * changes, it cancels any earlier build and walks the model's item view models in order, creating
 * one framed view per boundable item. Tab groups, tabs and segment groups act as containers kept
 * on a stack of (id, wrapping view) pairs. Before each item, the stack is popped down to the
 * container that belongs to the item's nearest boundable ancestor. The finished layout is assigned
 * to Content on the main thread, and only if the build is still wanted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Pelbevio.InTouch.XForms.Views.Checklist;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
  /// <summary>
  ///   Data bound checklist view.
  /// </summary>
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ChecklistView : ContentView
  {
    /// <summary>
    ///   A tag used to identify a SegmentGroup wrapper.
    /// </summary>
    private const string SegmentGroupTag = "SegmentGroupTag";

    private static readonly ILog log = LogManager.GetLogger(typeof(ChecklistView));

    /// <summary>
    ///   The current data bound view model.
    /// </summary>
    private IChecklistViewModel currentChecklistViewModel;
    /// <summary>
    /// Cancelled on each binding context change and on ObjectDisposedException. Create checks its
    /// token before the build, before each item and again before publishing the layout.
    /// </summary>
    private readonly Mobile.Common.Utils.CancellationTokenHelper creationCancellationTokenHelper = new Mobile.Common.Utils.CancellationTokenHelper();
    /// <summary>
    /// Containers open during a build, with the most recently opened on top. Item1 is the Guid of
    /// the tab group or tab view model, or SegmentGroupTag for a segment group. Item2 is the view
    /// whose CurrentWrapper receives children. Cleared at the end of each build that runs to
    /// completion.
    /// </summary>
    private readonly Stack<(string, IWrappingView<IChecklistItemViewModel>)> wrappers = new Stack<(string, IWrappingView<IChecklistItemViewModel>)>();

    public ChecklistView()
    {
      InitializeComponent();
    }

    /// <inheritdoc />
    protected override void OnBindingContextChanged()
    {
      // Cancelling before the new view model is read lets an earlier build stop, since it tests
      // its token between items and before setting Content, rather than overwriting the new
      // layout.
      this.creationCancellationTokenHelper.Cancel();

      base.OnBindingContextChanged();

      // A context that is not an IChecklistViewModel yields null, and Create then returns without
      // touching Content.
      currentChecklistViewModel = BindingContext as IChecklistViewModel;
      this.Create(this.currentChecklistViewModel, this.creationCancellationTokenHelper.Token);
    }

    /// <summary>
    ///   Wraps a view into a frame.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <param name="padding">The padding.</param>
    /// <param name="viewModel">The view model.</param>
    /// <returns>A framed view.</returns>
    private static View Wrap(View view, Thickness padding, IChecklistItemViewModel viewModel)
    {
      var frame = new Frame
      {
        Padding = padding,
        BackgroundColor = Color.Transparent,
        Content = view,
        BorderColor = DictionaryUtility.ResolveValueFromDictionary<Color>(Application.Current.Resources, "Color.Background_5.Inverse", Color.Transparent),
        HasShadow = false,
        BindingContext = viewModel
      };

      // The binding path resolves against the frame's own context, so the whole framed item,
      // padding and border included, is hidden while the item's IsRelevant is false.
      frame.SetBinding(IsVisibleProperty, nameof(IChecklistItemViewModel.IsRelevant));
      return frame;
    }

    /// <summary>
    ///   Gets the first boundable parent of a view model if any exists.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <returns>The first boundable parent.</returns>
    private static IChecklistItemViewModel GetFirstBoundableParent(IChecklistItemViewModel viewModel)
    {
      if (viewModel is null)
      {
        return default;
      }

      // Starts at the direct parent, not the item itself, and climbs until an ancestor has
      // IsBoundable set. For example, item → A (not boundable) → B (boundable) yields B. A null
      // result means the item belongs at the top level.
      var parent = viewModel.Parent;
      while (parent != null)
      {
        if (parent.IsBoundable)
        {
          break;
        }

        parent = parent.Parent;
      }

      if (parent is null || !parent.IsBoundable)
      {
        return default;
      }

      return parent;
    }

    /// <summary>
    ///   Creates a checklist item.
    /// </summary>
    /// <param name="viewModel">The checklist item view model.</param>
    /// <returns>The view.</returns>
    private View CreateCheckListItem(IChecklistItemViewModel viewModel)
    {
      if (viewModel is null || !viewModel.IsBoundable)
      {
        return null;
      }

      View view = null;
      var padding = new Thickness(5);
      // Cleared only for segment groups, whose view is returned unframed and without the item as
      // its binding context.
      var bindingContext = true;

      // The first matching case wins, so the List-field selection case must stay above the general
      // selection case, which gets radio buttons.
      switch (viewModel)
      {
        case IChecklistItemBooleanViewModel _:
        {
          // Boolean items drop the right padding.
          padding = new Thickness(5, 5, 0, 5);
          view = new ChecklistItemBooleanView();
          break;
        }
        case IChecklistItemSelectionViewModel _ when viewModel.FieldType == ChecklistFieldType.List:
        {
          view = new ChecklistItemComboView();
          break;
        }
        case IChecklistItemSelectionViewModel _:
        {
          view = new ChecklistItemRadioButtonView();
          break;
        }
        case IChecklistItemDateTimeViewModel _:
        {
          view = new ChecklistItemDateTimeView();
          break;
        }
        case IChecklistItemContactViewModel _:
        {
          view = new ChecklistItemContactView();
          break;
        }
        case IChecklistItemDocumentViewModel _:
        {
          view = new ChecklistItemDocumentView();
          break;
        }
        case IChecklistItemSketchViewModel _:
        {
          view = new ChecklistItemSketchView();
          break;
        }
        case IChecklistItemSignatureViewModel _:
        {
          view = new ChecklistItemSignatureView();
          break;
        }
        case IChecklistItemStringViewModel _:
        {
          view = new ChecklistItemStringView();
          break;
        }
        case IChecklistItemHintTextViewModel _:
        {
          view = new ChecklistItemHintTextView();
          break;
        }
        case IChecklistItemSubChecklistViewModel _:
        {
          view = new ChecklistItemSubChecklistView();
          break;
        }
        case IChecklistItemSegmentViewModel segmentViewModel:
        {
          // in order to add extra wrapper to the stack
          switch (segmentViewModel.ChecklistSegmentPosition)
          {
            // if the segment position is Null - then a segment is not a segment.
            // therefore if there is a wrapper (segment wrapper) exists on the stack
            // and the topmost wrapper was built for segment then this wrapper is removing.
            case ChecklistSegmentPosition.Null:
            {
              // A Null-position segment closes the open segment group if that group is on top. The
              // segment itself yields no view.
              if (this.wrappers.Count > 0 && this.wrappers.Peek().Item1 == SegmentGroupTag)
              {
                this.wrappers.Pop();
              }

              break;
            }

            // otherwise the wrapper is being build for segment. if there is a wrapper built for segment
            // than this wrapper is being reused, otherwise the new one is created.
            case ChecklistSegmentPosition.First:
            case ChecklistSegmentPosition.Next:
            {
              ChecklistItemSegmentGroupView segmentGroupView;
              // Consecutive First/Next segments share one group. Only the segment that opens a new
              // group returns a view, which is the group itself. Later segments are wrapped into
              // the existing group and return null, so nothing is added twice.
              if (this.wrappers.Count > 0 && this.wrappers.Peek().Item2 is ChecklistItemSegmentGroupView)
              {
                segmentGroupView = (ChecklistItemSegmentGroupView)this.wrappers.Peek().Item2;
              }
              else
              {
                segmentGroupView = new ChecklistItemSegmentGroupView();
                view = segmentGroupView;
                log.Trace("++Push wrapper with Id: SegmentGroupTag");
                this.wrappers.Push((SegmentGroupTag, segmentGroupView));
                log.Trace("--Push wrapper with Id: SegmentGroupTag");
              }

              bindingContext = false;
              segmentGroupView.Wrap(segmentViewModel);
              break;
            }
          }

          break;
        }
        case IChecklistItemTabGroupViewModel tabGroupViewModel:
        {
          // in order to add extra wrapper to the stack
          ChecklistItemTabGroupView tabGroupView = new ChecklistItemTabGroupView();
          // The tab group is returned, framed, for placement, and it is pushed under its own Guid
          // so that its tabs find it as their boundable parent.
          view = tabGroupView;
          log.Trace($"++Push wrapper with Id: {tabGroupViewModel.Guid}");
          this.wrappers.Push((tabGroupViewModel.Guid, tabGroupView));
          log.Trace($"--Push wrapper with Id: {tabGroupViewModel.Guid}");

          break;
        }
        case IChecklistItemTabViewModel tabViewModel:
        {
          // in order to add extra wrapper to the stack
          var tabGroupView = this.wrappers.Peek().Item2;
          tabGroupView.Wrap(tabViewModel);
          log.Trace($"++Push wrapper with Id: {tabViewModel.Guid}");
          this.wrappers.Push((tabViewModel.Guid, tabGroupView));
          log.Trace($"--Push wrapper with Id: {tabViewModel.Guid}");

          break;
        }
      }

      // Unmatched items, Null-position segments, reused segment groups and tabs arrive here with a
      // null view, and Create skips them.
      if (view != null && bindingContext)
      {
        view.BindingContext = viewModel;
        view = Wrap(view, padding, viewModel);
      }

      return view;
    }

    private void Create(IChecklistViewModel checklistViewModel, CancellationToken token)
    {
      if (!this.CanRender(checklistViewModel, token))
      {
        return;
      }

      // Removes old content.
      this.Content = null;

      try
      {
        var newChildrenWrapper = new StackLayout
        {
          Padding = 0,
          Margin = 0
        };

        // ToList takes a snapshot, so items added to the collection during the build are not seen.
        // Only boundable items are placed, and the token and Checklist are checked again before
        // each one.
        foreach (var checklistItemViewModel in checklistViewModel.ChecklistItemViewModels.ToList().Where(v => v.IsBoundable))
        {
          if (!this.CanRender(checklistViewModel, token))
          {
            return;
          }

          // Since QuietItems can be added after other ChecklistItems, we have to look up parents instead of reusing the Children.
          var boundableParent = GetFirstBoundableParent(checklistItemViewModel);

          // Pops containers that do not own this item. A SegmentGroupTag entry stops the loop and
          // is removed only by a Null-position segment. For example, after tab group G, tab T and
          // an item inside T, a second tab of G pops T and stops at G.
          while (this.wrappers.Count > 0 && this.wrappers.Peek().Item1 != SegmentGroupTag && this.wrappers.Peek().Item1 != boundableParent?.Guid)
          {
            var wrapper = this.wrappers.Peek();
            log.Trace($"++Pop wrapper Id: {wrapper.Item1} parent Id: {boundableParent?.Guid}");
            this.wrappers.Pop();
            log.Trace($"--Pop wrapper Id: {wrapper.Item1} parent Id: {boundableParent?.Guid}");
          }

          // Taken before CreateCheckListItem, which may push a container. An item created while
          // the stack was empty goes to the root layout, even if its own creation opens a
          // container.
          var isWrapperExists = this.wrappers.Count > 0;

          var view = this.CreateCheckListItem(checklistItemViewModel);

          if (view is not null)
          {
            if (isWrapperExists)
            {
              this.wrappers.Peek().Item2.CurrentWrapper.Children.Add(view);
            }
            else
            {
              newChildrenWrapper.Children.Add(view);
            }
          }
        }

        // Empties the stack so the next build starts at the top level.
        this.wrappers.Clear();

        // The check is repeated on the main thread because a newer binding context may have
        // cancelled this build while the delegate waited.
        DeviceEx.InvokeOnMainThreadAsync(() =>
                                           {
                                             if (!this.CanRender(checklistViewModel, token))
                                             {
                                               return;
                                             }

                                             this.Content = newChildrenWrapper;
                                           });
      }
      catch (ObjectDisposedException)
      {
        // Cancels the shared token, which ends this build and any other still checking the same
        // token.
        this.creationCancellationTokenHelper.Cancel();
      }
    }

    private bool CanRender(IChecklistViewModel checklistViewModel, CancellationToken token)
    {
      // Rendering needs a non-null view model whose Checklist is set, and a token that has not
      // been cancelled.
      return checklistViewModel?.Checklist is not null && !token.IsCancellationRequested;
    }
  }
}
