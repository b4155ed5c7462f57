// Stand-in for the host's property match settings of an assay: a plain dictionary of property
// name to option, kept in the order the properties were added.
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The property match settings of an assay.
    /// </summary>
    public class VALVARIAPropertyBulkOptions : IValvariaPropertyBulkOptions
    {
        private readonly Dictionary<string, BulkOption> _options = new Dictionary<string, BulkOption>();
        private readonly List<string> _order = new List<string>();

        /// <summary>
        /// The option of each property, by property name.
        /// </summary>
        public Dictionary<string, BulkOption> PropertyOptions
        {
            get { return _options; }
        }

        /// <summary>
        /// Adds a property with its option (or sets the option of a property already there).
        /// </summary>
        public void SetOption(string property, BulkOption option)
        {
            if (!_options.ContainsKey(property))
            {
                _order.Add(property);
            }
            _options[property] = option;
        }

        /// <summary>
        /// The property names in the order they were added (properties added straight to the
        /// dictionary follow).
        /// </summary>
        public IEnumerable<string> OrderedProperties()
        {
            return _order.Where(p => _options.ContainsKey(p)).Concat(_options.Keys.Where(k => !_order.Contains(k))).ToList();
        }

        /// <summary>
        /// Matches every property by its cut values.
        /// </summary>
        public void SetPropsToByCut()
        {
            foreach (string property in _options.Keys.ToList())
            {
                _options[property] = BulkOption.Cut;
            }
        }

        /// <summary>
        /// Matches every property by its whole-crude (bulk) value.
        /// </summary>
        public void SetPropsToWholeCrude()
        {
            foreach (string property in _options.Keys.ToList())
            {
                _options[property] = BulkOption.Bulk;
            }
        }
    }
}
