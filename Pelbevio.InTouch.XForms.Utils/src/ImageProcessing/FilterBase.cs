namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    using System;

    /// <summary>
    /// Base class for filters.
    /// </summary>
    public abstract class FilterBase : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the current instance was disposed.
        /// </summary>
        protected bool IsDisposed { get; set; }

        /// <summary>
        /// Free the resources for current instance.
        /// </summary>
        public void Dispose()
        {
            // Disposal runs once here, and SuppressFinalize then keeps any finalizer a derived
            // class declares from running again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Free the resources for current instance.
        /// </summary>
        /// <param name="disposing">Indicates if dispose or finalize should be called.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return at once, so Dispose can be called any number of times.
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
        }
    }
}
