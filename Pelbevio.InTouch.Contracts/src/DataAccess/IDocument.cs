/*
 * OpenAsync is a delegate property, so opening a document means invoking it: document.OpenAsync().
 */
using System;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface IDocument
    {
        object Context { get; }

        bool IsRemovable { get; }

        bool IsHighlighted { get; }

        string Designation { get; set; }

        Func<Task> OpenAsync { get; }
    }
}
