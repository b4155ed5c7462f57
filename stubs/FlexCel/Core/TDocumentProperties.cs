// Stand-in for FlexCel's FlexCel.Core.TDocumentProperties: the workbook's standard document
// properties, set through XlsFile.DocumentProperties and handed to ClosedXML's properties.
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Sets the standard document properties of a workbook.
    /// </summary>
    public class TDocumentProperties
    {
        private readonly Action<TPropertyId, object> _setter;

        /// <summary>
        /// Properties that <paramref name="setter"/> writes into the workbook.
        /// </summary>
        public TDocumentProperties(Action<TPropertyId, object> setter)
        {
            _setter = setter;
        }

        /// <summary>
        /// Sets a standard property.
        /// </summary>
        public void SetStandardProperty(TPropertyId id, object value)
        {
            _setter(id, value);
        }
    }
}
