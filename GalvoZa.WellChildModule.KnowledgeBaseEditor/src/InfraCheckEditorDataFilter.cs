/*
 * Translates between a grid check box's CheckState and the "YES"/"NO" text held in the bound data,
 * for any column editor given this filter as its DataFilter. Going to the data, Checked, Unchecked
 * and Indeterminate become "YES", "NO" and an empty string. Coming back from the data or the
 * display, unrecognised text shows as Checked.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
    public class InfraCheckEditorDataFilter : IEditorDataFilter
    {
        #region IEditorDataFilter Members

        Object IEditorDataFilter.Convert(EditorDataFilterConvertArgs args)
        {
            switch (args.Direction)
            {
                case Infragistics.Win.ConversionDirection.EditorToOwner:
                    args.Handled = true;
                    switch ((CheckState)args.Value)
                    {
                        case CheckState.Checked:
                            return "YES";
                        case CheckState.Unchecked:
                            return "NO";
                        case CheckState.Indeterminate:
                            return String.Empty;
                    }
                    break;
                case Infragistics.Win.ConversionDirection.OwnerToEditor:
                    args.Handled = true;
                    // Anything other than "YES" or "NO" falls through to Checked; for example, the
                    // empty string written for Indeterminate comes back as Checked.
                    if (args.Value.ToString().Equals("YES"))
                        return CheckState.Checked;
                    else if (args.Value.ToString().Equals("NO"))
                        return CheckState.Unchecked;
                    return CheckState.Checked;
                case Infragistics.Win.ConversionDirection.DisplayToEditor:
                    args.Handled = true;
                    if (args.Value.ToString().Equals("Checked"))
                        return CheckState.Checked;
                    else if (args.Value.ToString().Equals("Unchecked"))
                        return CheckState.Unchecked;
                    return CheckState.Checked;
            }
            // Reached for any direction not handled above, and for an EditorToOwner value that
            // matches none of the three cases.
            throw new Exception("Invalid value passed into CheckEditorDataFilter.Convert()");
        }

        #endregion
    }
}
