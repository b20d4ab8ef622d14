/*
 * Reads part drawing data as DrawingInfoBase items for one range configuration, with all reading
 * done by DataReaderBase.
 */
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice.DataReader
{
    /// <summary>
    /// Part图
    /// </summary>
    public class CPricePartDrawingReader: DataReaderBase<DrawingInfoBase>
    {
        public CPricePartDrawingReader(EpdRangeInfoDto config) : base(config)
        {
        }

        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <returns></returns>
        public override List<DrawingInfoBase> GetDataListWithFullRange()
        {
            // Returns the base reader's result unchanged.
            return base.GetDataListWithFullRange();
        }
    }
}
