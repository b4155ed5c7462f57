// Stand-in for the host's blend. The host blends each source assay's characterization curves on
// the chosen basis; this stand-in blends plainly: each whole crude (bulk) property of the blend is
// the fraction-weighted mean of the sources' values, the fractions taken as given on the chosen
// basis (weight or volume) and divided by their sum. A property missing from a source is averaged
// over the sources that have it.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain blend of source assays.
    /// </summary>
    public class VALVARIABlend : VALVARIAAssay, IValvariaBlend
    {
        private readonly IValvariaCase _case;
        private readonly List<KeyValuePair<IValvariaAssay, double>> _sources = new List<KeyValuePair<IValvariaAssay, double>>();

        /// <summary>
        /// Creates an empty blend of the case; it joins the case's assays in SaveAsAssay.
        /// </summary>
        public VALVARIABlend(IValvariaCase valvariaCase)
            : base(null)
        {
            _case = valvariaCase;
            AssayType = ValvariaAssayType.Blend;
            IsByWeight = true;
        }

        /// <summary>
        /// Whether the fractions are weight fractions (true) or volume fractions (false).
        /// </summary>
        public bool IsByWeight { get; set; }

        /// <summary>
        /// The source assays and their fractions, in the order they were added.
        /// </summary>
        public IList<KeyValuePair<IValvariaAssay, double>> SourceAssays
        {
            get { return _sources; }
        }

        /// <summary>
        /// Adds a source assay with its fraction.
        /// </summary>
        public void AddAssay(IValvariaAssay assay, double fraction)
        {
            _sources.Add(new KeyValuePair<IValvariaAssay, double>(assay, fraction));
        }

        /// <summary>
        /// Removes every source assay.
        /// </summary>
        public void ClearAssays()
        {
            _sources.Clear();
        }

        /// <summary>
        /// Sets each bulk property to the fraction-weighted mean of the sources and marks the blend
        /// characterized; false when there is no source with a positive fraction.
        /// </summary>
        public bool Blend()
        {
            double total = 0;
            foreach (KeyValuePair<IValvariaAssay, double> source in _sources)
            {
                total += source.Value;
            }
            if (_sources.Count == 0 || total <= 0)
            {
                return false;
            }

            VALVARIAAssayDescription description = (VALVARIAAssayDescription)Description;
            // Property instances are matched by property name and parameter (such as the
            // temperature of a viscosity).
            List<IValvariaPropertyInstance> keys = new List<IValvariaPropertyInstance>();
            Dictionary<IValvariaPropertyInstance, double[]> sums = new Dictionary<IValvariaPropertyInstance, double[]>();
            foreach (KeyValuePair<IValvariaAssay, double> source in _sources)
            {
                foreach (IValvariaPropertyInstance instance in source.Key.Description.DetailProperties.PropertyInstances)
                {
                    IValvariaPropertyValue value = source.Key.Description.DetailBulkValue(instance);
                    if (value == null)
                    {
                        continue;
                    }
                    IValvariaPropertyInstance key = keys.Find(k => SameProperty(k, instance));
                    if (key == null)
                    {
                        key = instance;
                        keys.Add(key);
                        sums.Add(key, new double[2]);
                    }
                    sums[key][0] += source.Value * value.ValueSI;
                    sums[key][1] += source.Value;
                }
            }

            foreach (IValvariaPropertyInstance key in keys)
            {
                if (sums[key][1] <= 0)
                {
                    continue;
                }
                IValvariaPropertyInstance own = null;
                foreach (IValvariaPropertyInstance instance in description.DetailProperties.PropertyInstances)
                {
                    if (SameProperty(instance, key))
                    {
                        own = instance;
                        break;
                    }
                }
                if (own == null)
                {
                    VALVARIAPropertyInstance created = new VALVARIAPropertyInstance(key.Property);
                    created.UnitValue = key.UnitValue;
                    if (key.Parameter != null && created.Parameter != null)
                    {
                        created.Parameter.ValueSI = key.Parameter.ValueSI;
                    }
                    own = created;
                }
                description.SetDetailBulkValue(own, new VALVARIAPropertyValue { ValueSI = sums[key][0] / sums[key][1] });
            }

            description.Status = ValvariaAssayStatus.ValvariaAssayCharacterized;
            return true;
        }

        /// <summary>
        /// Blends as Blend does and marks the blend as molecularly characterized.
        /// </summary>
        public bool BlendMC()
        {
            bool blended = Blend();
            if (blended)
            {
                MolecularCharacterization = true;
            }
            return blended;
        }

        /// <summary>
        /// Names the blend and adds it to its case's assays (once).
        /// </summary>
        public void SaveAsAssay(string name)
        {
            Name = name;
            Description.Name = name;
            if (_case != null && !_case.Assays.Contains(this))
            {
                _case.Assays.Add(this);
            }
        }

        private static bool SameProperty(IValvariaPropertyInstance a, IValvariaPropertyInstance b)
        {
            if (a.Property == null || b.Property == null || a.Property.Name != b.Property.Name)
            {
                return false;
            }
            double pa = a.Parameter == null ? double.NaN : a.Parameter.ValueSI;
            double pb = b.Parameter == null ? double.NaN : b.Parameter.ValueSI;
            return (double.IsNaN(pa) && double.IsNaN(pb)) || pa == pb;
        }
    }
}
