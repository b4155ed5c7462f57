/*
 * Holds one block of parsed CRU data: its list of properties and the datum type shared by all of
 * them.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using System;
    using System.Collections.Generic;

    public class VALVARIACruDatum
    {
        public List<VALVARIACruProperty> Properties { get; set; }   

        public VALVARIACruDatumType ValueType { get; set; }
    }
}
