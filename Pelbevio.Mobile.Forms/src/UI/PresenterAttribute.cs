/*
 * Class-only attribute that carries a presenter type.
 */
using System;

namespace Pelbevio.Mobile.Forms.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PresenterAttribute : Attribute
    {
        public PresenterAttribute(Type presenterType)
        {
            this.Type = presenterType;
        }

        /// <summary>
        /// Only the constructor assigns this, and the private setter keeps it fixed afterward.
        /// </summary>
        public Type Type { get; private set; }
    }
}
