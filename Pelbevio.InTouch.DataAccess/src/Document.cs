/*
 * Mutable holder for an IDocument: a designation, removability and highlight flags, an arbitrary
 * context object and an asynchronous open action.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;

namespace Pelbevio.InTouch.DataAccess
{
    public sealed class Document : IDocument
    {
        public object Context { get; set; }

        public bool IsRemovable { get; set; }

        public string Designation { get; set; }

        public Func<Task> OpenAsync { get; set; }

        public bool IsHighlighted { get; set; }
    }
}
