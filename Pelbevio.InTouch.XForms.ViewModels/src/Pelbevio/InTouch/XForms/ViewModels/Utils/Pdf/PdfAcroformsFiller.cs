/*
 * Writes string values into a PDF's interactive form fields, keyed by field name. It first flags
 * the form so viewers rebuild field appearances and installs a shared font resolver. It then walks
 * the supplied pairs, updating text, checkbox and choice fields only when the new value differs,
 * and logs any other field type.
 */
using System.Collections.Generic;
using System.Linq;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.XForms.ViewModels.Utils.Pdf
{
    public static class PdfAcroformsFiller
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PdfAcroformsFiller));
        private static readonly FontProvider fontProvider = new FontProvider();

        public static void FillAcroforms(PdfDocument document, Dictionary<string, string> fields)
        {
            // A null or empty field collection leaves the document untouched, including the
            // NeedAppearances flag.
            if (document.AcroForm.Fields?.Any() != true)
            {
                return;
            }

            //two next rows are required for iOS to apply text in field
            PdfAcroForm acroform = document.AcroForm;
            if (acroform.Elements.ContainsKey("/NeedAppearances"))
            {
                acroform.Elements["/NeedAppearances"] = new PdfBoolean(true);
            }
            else
            {
                acroform.Elements.Add("/NeedAppearances", new PdfBoolean(true));
            }

            // The font resolver is a static global setting, so this affects all later PdfSharpCore
            // font resolution, not only this document.
            GlobalFontSettings.FontResolver = fontProvider;

            foreach (var kvp in fields)
            {
                PdfAcroField field = document.AcroForm.Fields[kvp.Key];

                // Read-only fields keep their content whatever value is supplied.
                if (field.ReadOnly) continue;

                if (field is PdfTextField edit)
                {
                    if (edit.Text != kvp.Value)
                    {
                        field.Value = new PdfString(kvp.Value);
                    }
                    continue;
                }

                if (field is PdfCheckBoxField checkBox)
                {
                    // Only strings that bool.TryParse accepts, such as "true" or "False", change
                    // the box; anything else, including null, leaves it as it is.
                    if (bool.TryParse(kvp.Value, out var isChecked) && checkBox.Checked != isChecked)
                    {
                        checkBox.Checked = isChecked;
                    }
                    continue;
                }

                if (field is PdfChoiceField choice)
                {
                    // A choice field that has no value and is given a blank or whitespace-only
                    // string stays unset instead of receiving an empty string.
                    if (choice.Value == null && string.IsNullOrEmpty(kvp.Value?.Trim()))
                    {
                        continue;
                    }

                    // Writes when the current value is missing, is not a plain string, or differs.
                    // In a PDF choice field /I holds the selected option indices, so removing it
                    // leaves the new /V as the only record of the selection.
                    if (!(choice.Value is PdfString) || ((PdfString)choice.Value).Value != kvp.Value)
                    {
                        //If we don't do this, value is not getting updated. No idea why.
                        choice.Elements.Remove("/I");

                        choice.Value = new PdfString(kvp.Value);
                    }
                    continue;
                }

                log.Warn($"Unsupported field type {field.GetType()}");
            }
        }
    }
}
