using System.ComponentModel;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    /// <summary>
    /// Offers a string editor with editable dropdown as dropdown window.
    /// </summary>
    public abstract class EditableDropdownFormatter : StringConverter
    {
        /// <summary>
        /// Defines that the dropdown type is indeed a list.
        /// </summary>
        /// <param name="c">The type descriptor context.</param>
        /// <returns>true, if supported.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext c)
        {
            // The property grid shows a dropdown. The entries come from GetStandardValues, which
            // is left to derived converters.
            return true;
        }

        /// <summary>
        /// Defines that the dropdown type is not fixed so that a custom value can be entered.
        /// </summary>
        /// <param name="c">The type descriptor context.</param>
        /// <returns>true, if the dropdown type is fixed, otherwise false.</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext c)
        {
            // false lets the user type a value that is not in the list.
            return false;
        }
    }

    /// <summary>
    /// Offers a string editor with fixed dropdown as dropdown window.
    /// </summary>
    public abstract class FixedDropdownFormatter : StringConverter
    {
        /// <summary>
        /// Defines that the dropdown type is indeed a list.
        /// </summary>
        /// <param name="c">The type descriptor context.</param>
        /// <returns>true, if supported.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext c)
        {
            return true;
        }
        /// <summary>
        /// Defines the type of the dropdown window (editable or fixed).
        /// </summary>
        /// <param name="c">The type descriptor context.</param>
        /// <returns>true, if the dropdown type is fixed, otherwise false.</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext c)
        {
            // true limits input to the list entries, so typed text outside the list is not
            // accepted.
            return true;
        }
    }
}
