/*
 * Holds one parsed CRU file: its timestamp and its list of data blocks.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using System;
    using System.Collections.Generic;

    public class VALVARIACruData
    {
        public DateTime DateTime { get; set; }

        public List<VALVARIACruDatum> Data { get; set; }
    }
}
