/*
 * Turns the cached rows of one workbook range into entities. The base reader makes one entity per
 * row that has a non-empty cell, in ascending row order. It fills Data and any string property of
 * the same name. The condition reader takes those entities and folds them into table entities.
 * Rows with a Condition cell, and untyped rows that follow a typed one, are attached to the entity
 * above them, and that entity's RowRange grows to cover them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.Core.Data;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// Reads one entity per non-empty row of a range.
    /// </summary>
    public class DataReaderBase<T> where T : EntityBase, new()
    {
        public DataReaderBase(EpdRangeInfoDto config)
        {
            Config = config;
        }

        /// <summary>
        /// Only RangeFullInfo.Name is read, as the key into FileData.Instance.RangeRows.
        /// </summary>
        protected EpdRangeInfoDto Config { get; }

        public virtual List<T> GetDataListWithFullRange()
        {
            List<T> list = new List<T>();
            // RangeRows keeps a SortedDictionary for each range, so rows come in ascending sheet
            // row order. A range name that RangeRows lacks makes the indexer throw
            // KeyNotFoundException.
            foreach (KeyValuePair<int, Dictionary<string, string>> row in FileData.Instance.RangeRows[Config.RangeFullInfo.Name])
            {
                // Each entity starts as a single-row range, and the condition reader may widen it.
                T entity = new T { RowRange = (row.Key, row.Key) };
                // Empty cells are dropped, so a row of only blank cells yields no entity, and a
                // Condition header with a blank value does not make a condition row.
                foreach (KeyValuePair<string, string> cell in row.Value.Where(o => !string.IsNullOrEmpty(o.Value)))
                {
                    entity.Data[cell.Key] = cell.Value;
                    // Only a public string property whose name matches the header exactly is set.
                    // Other headers are kept in Data alone.
                    PropertyInfo property = typeof(T).GetProperty(cell.Key);
                    if (property != null && property.PropertyType == typeof(string))
                    {
                        property.SetValue(entity, cell.Value);
                    }
                }

                if (entity.Data.Count > 0)
                {
                    list.Add(entity);
                }
            }

            return list;
        }
    }

    /// <summary>
    /// Reads table entities whose condition rows and sub-entities stand on the rows below them.
    /// </summary>
    public abstract class DataReaderBaseForCondition<T> : DataReaderBase<T> where T : TableEntityBase, new()
    {
        protected DataReaderBaseForCondition(EpdRangeInfoDto config)
            : base(config)
        {
        }

        /// <summary>
        /// The row being read.
        /// </summary>
        protected T TempRowEntity { get; private set; }

        /// <summary>
        /// Called for each row that has no Condition cell, with TempRowEntity set to that row. An
        /// empty result marks the row as untyped.
        /// </summary>
        protected abstract string GetTableType();

        public override List<T> GetDataListWithFullRange()
        {
            List<T> list = new List<T>();
            T current = null;
            // Only a typed top-level entity takes the untyped rows after it as sub-entities. An
            // untyped row after an untyped entity starts a new entity.
            bool currentHasTableType = false;
            foreach (T row in base.GetDataListWithFullRange())
            {
                TempRowEntity = row;
                int rowIndex = row.RowIndex;
                // A condition row goes to the last sub-entity of the current entity, or to the
                // entity itself when it has none. For example, typed row 20, untyped row 23 and
                // condition row 24 give one entity spanning 20–24, with a sub-entity spanning
                // 23–24 that holds the condition.
                if (row.Data.TryGetValue("Condition", out string condition))
                {
                    // A condition row that comes before any entity row throws, naming the range
                    // and the row.
                    TableEntityBase target = current?.SubEntityList?.LastOrDefault() ?? current ?? throw new InvalidOperationException($"Range {Config.RangeFullInfo.Name}, row {rowIndex}: no entity row stands above this condition row.");
                    target.Condition ??= new List<ConditionResult>();
                    // Every other non-empty cell of the condition row becomes a key-value result.
                    target.Condition.Add(new ConditionResult { Condition = condition, Results = row.Data.Where(o => o.Key != "Condition").Select(o => new CustomKeyValuePair { Key = o.Key, Value = o.Value }).ToList() });
                    target.RowRange = (target.RowRange.First, rowIndex);
                }
                else if (string.IsNullOrEmpty(GetTableType()) && currentHasTableType)
                {
                    current.SubEntityList ??= new List<TableEntityBase>();
                    current.SubEntityList.Add(row);
                }
                else
                {
                    current = row;
                    currentHasTableType = !string.IsNullOrEmpty(GetTableType());
                    list.Add(row);
                }

                // Each branch reaches this line with current set, so the top-level entity always
                // ends at the last row it took in.
                current.RowRange = (current.RowRange.First, rowIndex);
            }

            return list;
        }
    }
}
