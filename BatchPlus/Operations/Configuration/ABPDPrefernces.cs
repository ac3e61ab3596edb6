using System;
using System.Globalization;
using System.Xml;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// The project preferences kept in the preferences part of the settings file. A value that is
    /// missing or cannot be read keeps its default.
    /// </summary>
    public class ABPDPrefernces
    {
        /// <summary>
        /// Defaults: comment type 1, range category 1, stored collapse states are used.
        /// </summary>
        internal ABPDPrefernces()
        {
            DefalutCommentTypeID = 1;
            DefaultRangeTypeID = 1;
        }

        /// <summary>
        /// Comment type preselected in the comments editor.
        /// </summary>
        public int DefalutCommentTypeID { get; private set; }

        /// <summary>
        /// Range category (value of "RangeDefinitionsList") seeded by the range editor.
        /// </summary>
        public int DefaultRangeTypeID { get; private set; }

        /// <summary>
        /// When true the form always applies its built-in expand and collapse defaults.
        /// </summary>
        internal bool UseDefaultsDefault { get; private set; }

        /// <summary>
        /// Reads the preferences from their element; a null element gives the defaults.
        /// </summary>
        internal static ABPDPrefernces FromXml(XmlElement xe)
        {
            ABPDPrefernces prefs = new ABPDPrefernces();
            if (xe == null)
            {
                return prefs;
            }
            int n;
            if (Int32.TryParse(xe.GetAttribute("DefaultCommentTypeID"), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
            {
                prefs.DefalutCommentTypeID = n;
            }
            if (Int32.TryParse(xe.GetAttribute("DefaultRangeTypeID"), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
            {
                prefs.DefaultRangeTypeID = n;
            }
            prefs.UseDefaultsDefault = xe.GetAttribute("UseDefaultsDefault") == "true";
            return prefs;
        }

        /// <summary>
        /// Writes the preferences as attributes of the given element.
        /// </summary>
        internal void ToXml(XmlElement xe)
        {
            xe.SetAttribute("DefaultCommentTypeID", DefalutCommentTypeID.ToString(CultureInfo.InvariantCulture));
            xe.SetAttribute("DefaultRangeTypeID", DefaultRangeTypeID.ToString(CultureInfo.InvariantCulture));
            xe.SetAttribute("UseDefaultsDefault", UseDefaultsDefault ? "true" : "false");
        }
    }
}
