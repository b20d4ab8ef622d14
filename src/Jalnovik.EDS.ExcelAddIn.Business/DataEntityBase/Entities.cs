using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Core.Data;

namespace Jalnovik.EDS.ExcelAddIn.DataEntityBase
{
    /// <summary>
    /// The cells and rows of an entity read from a range.
    /// </summary>
    public class EntityBase
    {
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

        public (int First, int Last) RowRange { get; set; }

        public int RowIndex => RowRange.First;
    }

    /// <summary>
    /// A table entity with its condition rows, sub-entities and parts.
    /// </summary>
    public class TableEntityBase : EntityBase
    {
        public string TableType { get; set; }

        public string Remark { get; set; }

        public List<ConditionResult> Condition { get; set; }

        public List<TableEntityBase> SubEntityList { get; set; }

        public List<PartInfoBase> PartInfoList { get; set; }
    }

    /// <summary>
    /// A row of the PartInfo range.
    /// </summary>
    public class PartInfoBase : EntityBase
    {
        public string PartNumber { get; set; }

        public string ParaTo { get; set; }

        public Dictionary<string, ConfigableEntity> DataConfigableRang { get; set; } = new Dictionary<string, ConfigableEntity>();
    }

    /// <summary>
    /// A row of a range attached to the PartInfo rows.
    /// </summary>
    public class ConfigableEntity : EntityBase
    {
    }

    /// <summary>
    /// A row of the PartDrawing range.
    /// </summary>
    public class DrawingInfoBase : EntityBase
    {
    }

    /// <summary>
    /// An input parameter.
    /// </summary>
    public class InputParameterEntity : EntityBase
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// An internal parameter.
    /// </summary>
    public class InternalParameterEntity : EntityBase
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A formula assigning a property.
    /// </summary>
    public class FormulaEntity : EntityBase
    {
        public string PropertyName { get; set; }

        public string FormulaDetailLinkupValue { get; set; }

        public bool IsPropFormula { get; set; }
    }

    /// <summary>
    /// The bounds of a parameter.
    /// </summary>
    public class LimitationEntity : EntityBase
    {
        public string Name { get; set; }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }
    }

    /// <summary>
    /// A parameter looked up in an XY table.
    /// </summary>
    public class XYTableEntity : EntityBase
    {
        public string Name { get; set; }

        public string XPara { get; set; }

        public string XValues { get; set; }

        public string YValues { get; set; }
    }

    /// <summary>
    /// A property output by an internal parameter.
    /// </summary>
    public class PropTitleRangeEntity : EntityBase
    {
        public string PropId { get; set; }

        public string PropInternalPara { get; set; }
    }

    /// <summary>
    /// The title of a CPrice sheet.
    /// </summary>
    public class TitleCAEntity : EntityBase
    {
        public string Expand { get; set; }
    }
}
