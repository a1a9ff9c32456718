/*
 * Extends ReportValue only to give it a readable text form that prints its Key, Value and Type.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Objects;

#pragma warning disable SA1649 // File Name should match first type name

namespace Pelbevio.InTouch.DataStorage.Objects
{
    /// <summary>
    /// Sealed, so no class can derive from it and override this text form again.
    /// </summary>
    public sealed class ReportValueEx : ReportValue
    {
        #region Object overrides

        /// <summary>
        /// to string
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            return $"ConfigurationAdapter Key {Key} Value {Value} Type {Type}";
        }

        #endregion
    }
}
