using System;

namespace Jalnovik.EDS.ExcelAddIn.Core.Const
{
    /// <summary>
    /// The kinds of file a compile is for.
    /// </summary>
    [Flags]
    public enum FileTypeFlag
    {
        CPrice = 1,
        PartLast = 2,
        Recover = 4,
        Suggest = 8
    }

    /// <summary>
    /// The data type of a property value.
    /// </summary>
    public enum PropDataType
    {
        NUMBER,
        STRING
    }

    public static class SystemKey
    {
        /// <summary>
        /// The table type of a table that deletes parts by ID.
        /// </summary>
        public const string DeleteIdTableType = "DeleteId";

        public static bool IsDeleteId(string tableType)
        {
            return tableType == DeleteIdTableType;
        }
    }
}
