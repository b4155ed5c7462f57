// Stand-in for the host's utility functions: the members the module calls.
using System;
using System.Windows;
using System.Windows.Media;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Helpers shared by the screens.
    /// </summary>
    public static class VALVARIAUtility
    {
        /// <summary>
        /// The nearest visual or logical parent of the given type, or null.
        /// </summary>
        public static DependencyObject GetParentByType(DependencyObject child, Type type)
        {
            DependencyObject current = child;
            while (current != null)
            {
                DependencyObject parent = (current is Visual) ? VisualTreeHelper.GetParent(current) : null;
                if (parent == null)
                {
                    parent = LogicalTreeHelper.GetParent(current);
                }
                if (parent != null && type.IsInstanceOfType(parent))
                {
                    return parent;
                }
                current = parent;
            }
            return null;
        }

        /// <summary>
        /// Turns a property's output format (such as "0.00" or "F2") into a cell mask with that
        /// many decimals ("{double:-n.2}"); an empty format gives null.
        /// </summary>
        public static string ConvertFormat(string outputFormat)
        {
            if (string.IsNullOrEmpty(outputFormat))
            {
                return null;
            }
            int decimals = 0;
            int dot = outputFormat.IndexOf('.');
            if (dot >= 0)
            {
                decimals = outputFormat.Length - dot - 1;
            }
            else if (outputFormat.Length > 1 && char.IsLetter(outputFormat[0]))
            {
                int.TryParse(outputFormat.Substring(1), out decimals);
            }
            return "{double:-n." + decimals + "}";
        }
    }
}
