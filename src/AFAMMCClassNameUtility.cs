using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Converts between the molecule class names the engine uses, such as "Paraffins [HC]", and
    /// the text shown for them, the name without its bracketed formula ("Paraffins"). Where two
    /// classes would show the same text, such as "Basic Nitrogen [N1]" and "Basic Nitrogen [N2]",
    /// both keep their full name.
    /// </summary>
    public static class AFAMMCClassNameUtility
    {
        /// <summary>
        /// The molecule classes of the molecular characterization.
        /// </summary>
        private static readonly List<string> _classNames = new List<string>
        {
            "Paraffins [HC]",
            "Naphthenes [HC]",
            "Aromatics [HC]",
            "Mercaptans [S1]",
            "Thiophene/Sulfide [S1]",
            "Sulfoxide [SOx]",
            "Neutral Nitrogen [N1]",
            "Basic Nitrogen [N1]",
            "Basic Nitrogen [N2]",
            "Basic Nitrogen/Oxygen [N1Ox]",
            "Basic Nitrogen/Sulfur [N1S1]",
            "Phenols [O1]",
            "Paraffinic Acids [O2]",
            "Aromatic Acids [O2]",
            "Nickel Porphyrins [Ni]",
            "Vanadium Porphyrins [VO]"
        };

        /// <summary>
        /// The molecule classes of the molecular characterization, in display order.
        /// </summary>
        public static IList<string> ClassNames
        {
            get { return _classNames; }
        }

        /// <summary>
        /// The text shown for a class; a name that is not a known class, or null, is returned as
        /// it is.
        /// </summary>
        public static string GetDisplayStringByClass(string className)
        {
            if (string.IsNullOrEmpty(className) || !_classNames.Contains(className))
            {
                return className;
            }
            string shortName = StripFormula(className);
            int sameShortName = _classNames.Count(c => StripFormula(c) == shortName);
            return sameShortName == 1 ? shortName : className;
        }

        /// <summary>
        /// The class whose display text this is; text that is no class's display text is returned
        /// as it is.
        /// </summary>
        public static string GetClassNameByDisplayString(string displayString)
        {
            foreach (string className in _classNames)
            {
                if (GetDisplayStringByClass(className) == displayString)
                {
                    return className;
                }
            }
            return displayString;
        }

        /// <summary>
        /// The class name without its bracketed formula: "Paraffins [HC]" gives "Paraffins".
        /// </summary>
        private static string StripFormula(string className)
        {
            int bracket = className.LastIndexOf(" [");
            return bracket > 0 ? className.Substring(0, bracket) : className;
        }
    }
}
