/*
 * Turns a checklist field type into a bool that says whether the type is in a configured set. An
 * unset or empty set lets every type through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Utils.Converters;

namespace Pelbevio.InTouch.XForms.Views.Converters
{
    internal sealed class ChecklistFieldTypeConverter : GenericValueConverter<ChecklistFieldType, bool>
    {
        #region Public Properties

        /// <summary>
        /// Null and an empty sequence act the same: both make Convert return true for any field
        /// type.
        /// </summary>
        public IEnumerable<ChecklistFieldType>? ChecklistFieldTypes { get; set; }

        #endregion Public Properties

        #region Private Methods

        protected override bool Convert(ChecklistFieldType value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: if the set holds only one field type, that type converts to true and every
            // other type converts to false.
            if (ChecklistFieldTypes == null || !ChecklistFieldTypes.Any())
            {
                return true;
            }

            var requestedType = value;
            return ChecklistFieldTypes.Any(type => type == requestedType);
        }

        protected override ChecklistFieldType ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Private Methods
    }
}
