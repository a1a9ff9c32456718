/*
 * Defines disposable filters that take a source through Process and hand back output through
 * GetResult, with a typed generic variant.
 */
namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    using System;

    public interface IFilter : IDisposable
    {
        void Process(object source);

        object GetResult();
    }

    public interface IFilter<T, TK> : IFilter, IDisposable
    {
        void Process(T source);

        new TK GetResult();
    }
}
