/*
 * A checklist item whose value is split into a DateTime Date and a TimeSpan Time.
 */
using System;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemDateTimeViewModel : IChecklistItemViewModel
    {
        DateTime Date { get; set; }
        TimeSpan Time { get; set; }
    }
}
