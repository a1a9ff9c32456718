/*
 * Runs the added filters in order, feeding each one's result to the next as its input. It exposes
 * the last filter's result cast to TK, which is null if that result has another type. With no
 * filters, GetResult throws because Last finds no element.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
  public sealed class Filter<TK> : FilterBase, IFilter<object, TK>
    where TK : class
  {
    private IList<IFilter> Filters { get; } = new List<IFilter>();

    public void Process(object source)
    {
      foreach (var filter in Filters)
      {
        filter.Process(source);
        source = filter.GetResult();
      }
    }

    public TK GetResult()
    {
      return Filters.Last().GetResult() as TK;
    }

    object IFilter.GetResult()
    {
      return GetResult();
    }

    public void Add(IFilter filter)
    {
      Filters.Add(filter);
    }

    protected override void Dispose(bool disposing)
    {
      if (IsDisposed)
        return;

      if (disposing)
      {
        // The chain owns its filters: disposing it disposes each one.
        foreach (var filter in Filters)
        {
          filter.Dispose();
        }
      }

      base.Dispose(disposing);
    }
  }
}
