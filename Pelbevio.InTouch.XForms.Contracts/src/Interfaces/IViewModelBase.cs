/*
 * Base of every view model: change notification, disposal, page header and visibility, a shared
 * context, BatchBegin/BatchCommit pairs, and an asynchronous update from an untyped data object.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IViewModelBase : INotifyPropertyChanged, IDisposable, IPageHeader, IScreenVisibilityAware
    {
        IViewModelContext ViewModelContext { get; }
        void BatchBegin();
        void BatchCommit();
        Task UpdateAsync(object data);
    }
}
