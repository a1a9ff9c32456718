/*
 * A station together with its planned-from time expressed in local time.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IStationAddressViewModel : IViewModelBase
    {
        IStation Station { get; }
        DateTime LocalPlannedFrom { get; }
    }
}
