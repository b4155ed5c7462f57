using System.Collections.Generic;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The mappings of the planning CSV export, as a template file keeps them: the PIMS tag of
    /// each component and of each fixed property.
    /// </summary>
    public class PIMSCSVMappingTemplate
    {
        /// <summary>
        /// The PIMS tag by component name.
        /// </summary>
        public Dictionary<string, string> ComponentMap { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The PIMS tag by property label.
        /// </summary>
        public Dictionary<string, string> PropertyMap { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Writes the template to a JSON file.
        /// </summary>
        public void Save(string path)
        {
            System.IO.File.WriteAllText(path, VALVARIAUtility.GetJsonByObject(this, typeof(PIMSCSVMappingTemplate)));
        }

        /// <summary>
        /// Reads a template written by Save.
        /// </summary>
        public static PIMSCSVMappingTemplate Load(string path)
        {
            return VALVARIAUtility.GenerateObjectByJsonFile(path, typeof(PIMSCSVMappingTemplate)) as PIMSCSVMappingTemplate;
        }
    }
}
