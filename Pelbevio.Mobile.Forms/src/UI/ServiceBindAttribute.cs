/*
 * Class-only attribute that carries a service type.
 */
using System;

namespace Pelbevio.Mobile.Forms.UI
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceBindAttribute : Attribute
    {
        public ServiceBindAttribute(Type serviceType)
        {
            this.Type = serviceType;
        }

        /// <summary>
        /// Set once from the constructor argument, and nothing else in the class writes it.
        /// </summary>
        public Type Type { get; private set; }
    }
}
