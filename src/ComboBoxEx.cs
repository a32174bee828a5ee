using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// The colour list of BrushPickerDropDown's template (part ColorChoices).
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
    }
}
