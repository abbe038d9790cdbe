using UnityEngine.UI;

namespace Quavarel.Extensions
{
    public static class DropdownExtensions
    {
        /// <summary>
        /// The text of the selected option, or null when nothing is selectable.
        /// </summary>
        public static string GetValue(this Dropdown dropdown)
        {
            if (dropdown.value < 0 || dropdown.value >= dropdown.options.Count)
            {
                return null;
            }

            return dropdown.options[dropdown.value].text;
        }
    }
}
