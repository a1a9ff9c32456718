/*
 * One row of the tours list: the tour, badge and status indicator colors, a description, detail
 * lines and status text. Start and end dates are nullable, so either may be absent, and start and
 * end station texts sit next to a ShowTourTimes flag.
 */
using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IToursListElementViewModel : IViewModelBase
    {
        ITour Tour { get; }
        Color BadgeColor { get; }
        Color StatusIndicatorColor { get; }
        string Description { get; }
        string MainTourDetails { get; }
        IEnumerable<string> TourLines { get; }
        string TourStatusText { get; }
        bool ShowTourTimes { get; }
        DateTime? TourStartDate { get; }
        DateTime? TourEndDate { get; }
        string TourStartStation { get; }
        string TourEndStation { get; }
    }
}
