/*
 * Readers that turn configured sheet ranges into CPrice entities, each receiving its range
 * configuration through the base constructor. The table and packaged-part readers use the
 * condition-aware base reader and report a table type for it. The table reader takes that type
 * from the current row, while the packaged-part reader reports an empty string for every row. The
 * title and part-info readers add nothing to the plain base reader.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    using Jalnovik.EDS.ExcelAddIn.Business.Base;
    using Jalnovik.EDS.ExcelAddIn.DataEntity.FM;
    using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
    using Jalnovik.EGI.PlatformService.Contract.Dto;

    public class CPricePackagedPartReader : DataReaderBaseForCondition<PackagedPartEntity>
    {
        public CPricePackagedPartReader(EpdRangeInfoDto configRangeInfo)
            : base(configRangeInfo)
        {
        }

        protected override string GetTableType()
        {
            return string.Empty;
        }
    }

    /// <summary>
    ///     标题类
    /// </summary>
    public class TitleReader : DataReaderBase<TitleCAEntity>
    {
        public TitleReader(EpdRangeInfoDto config)
            : base(config)
        {
        }
    }

    /// <summary>
    ///     CA主体类
    /// </summary>
    public class CPriceTableReader : DataReaderBaseForCondition<TableEntityBase>

    {
        public CPriceTableReader(EpdRangeInfoDto configRangeInfo)
            : base(configRangeInfo)
        {
        }

        #region "重写父类方法"

        #region "获取表类型"

        protected override string GetTableType()
        {
            return this.TempRowEntity.TableType;
        }

        #endregion

        #endregion
    }

    /// <summary>
    ///     零件公共参数类。
    /// </summary>
    public class CPricePartInfoReader : DataReaderBase<PartInfoBase>
    {
        public CPricePartInfoReader(EpdRangeInfoDto configRangeInfo)
            : base(configRangeInfo)
        {
        }
    }
}
