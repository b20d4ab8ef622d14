/*
 * Holds a packaged part's cells as strings on top of TableEntityBase, so it also carries condition
 * rows, sub-entities and parts. Nothing here reads or checks its values.
 */
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.DataEntity.FM
{
    /// <summary>
    /// A packaged part with its condition rows.
    /// </summary>
    public class PackagedPartEntity : TableEntityBase
    {
        public string ID { get; set; }

        public string DrawingNo { get; set; }

        public string ChildPartNo { get; set; }

        public string Description { get; set; }

        public string TotalRange { get; set; }

        public string VolumeScale { get; set; }

        public string PackBox { get; set; }

        public string MainPart { get; set; }

        public string ToPackNo { get; set; }

        public string ToCount { get; set; }

        public string Order { get; set; }
    }
}
