// Stand-in for the host's table model: a grid's columns and rows as plain data, handed to
// exports. A plain holder of what callers set and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A table of columns and rows of text.
    /// </summary>
    public class TableModel
    {
        private readonly List<Column> _columns = new List<Column>();
        private readonly List<Row> _rows = new List<Row>();

        /// <summary>
        /// The kind of table, such as "BulkProperty".
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The table's columns, in order.
        /// </summary>
        public List<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// The table's rows, in order.
        /// </summary>
        public List<Row> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// What the table as a whole carries, such as a basis.
        /// </summary>
        public Tag Tag { get; set; }
    
        /// <summary>
        /// The model as JSON: its type, its columns and its rows with their tags.
        /// </summary>
        public string ExportToJsonString()
        {
            System.Text.Json.Nodes.JsonObject root = new System.Text.Json.Nodes.JsonObject();
            root["Type"] = Type;
            System.Text.Json.Nodes.JsonArray columns = new System.Text.Json.Nodes.JsonArray();
            foreach (Column column in _columns)
            {
                System.Text.Json.Nodes.JsonObject item = new System.Text.Json.Nodes.JsonObject();
                item["Header"] = column.Header == null ? null : column.Header.ToString();
                item["Type"] = column.Type;
                item["Field"] = column.Field;
                item["IsKey"] = column.IsKey;
                item["IsVisible"] = column.IsVisible;
                item["IsFrozen"] = column.IsFrozen;
                item["Format"] = column.Format;
                item["Tag"] = TagToJson(column.Tag);
                columns.Add(item);
            }
            root["Columns"] = columns;
            System.Text.Json.Nodes.JsonArray rows = new System.Text.Json.Nodes.JsonArray();
            foreach (Row row in _rows)
            {
                System.Text.Json.Nodes.JsonObject item = new System.Text.Json.Nodes.JsonObject();
                System.Text.Json.Nodes.JsonArray data = new System.Text.Json.Nodes.JsonArray();
                foreach (string value in row.RowData)
                {
                    data.Add(value);
                }
                item["RowData"] = data;
                item["RowTag"] = TagToJson(row.RowTag);
                rows.Add(item);
            }
            root["Rows"] = rows;
            root["Tag"] = TagToJson(Tag);
            return root.ToJsonString();
        }

        private static System.Text.Json.Nodes.JsonNode TagToJson(Tag tag)
        {
            if (tag == null)
            {
                return null;
            }
            System.Text.Json.Nodes.JsonObject item = new System.Text.Json.Nodes.JsonObject();
            item["Name"] = tag.Name;
            System.Text.Json.Nodes.JsonArray datas = new System.Text.Json.Nodes.JsonArray();
            foreach (TagData data in tag.TagDatas)
            {
                System.Text.Json.Nodes.JsonObject entry = new System.Text.Json.Nodes.JsonObject();
                entry["Name"] = data.Name;
                entry["DataName"] = data.DataName;
                entry["DataValue"] = data.DataValue;
                datas.Add(entry);
            }
            item["TagDatas"] = datas;
            return item;
        }
    }
}
