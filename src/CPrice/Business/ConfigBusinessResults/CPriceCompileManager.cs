/*
 * Compile manager for CPrice sheets. ReadData loads the sheet into _excelData, GetExpand derives
 * the Expand flag from it, and CompileCode passes it, together with the editor's number, range
 * configuration, file type, database properties and block flag, to a new CPriceCodeBuilder.
 * ReadData must run before the other two methods, because both read _excelData.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    using Jalnovik.EDS.ExcelAddIn.Business.Base;
    using System;

    /// <summary>
    ///     CA编译器管理类
    /// </summary>
    /// <remarks></remarks>
    public class CPriceCompileManager : CompilerMangaerBase
    {
        private CPriceSingleEntity _excelData;

        public CPriceCompileManager(EditorInterface data)
            : base(data)
        {
        }

        protected override string CompileCode()
        {
            CPriceCodeBuilder builder = new CPriceCodeBuilder();
            builder.CANo = this.CompileData.PCNo;
            builder.RangeConfigList = this.CompileData.RangeConfigInfo;
            builder.FileType = this.CurrentFileType;
            builder.DbPropertyList = this.CompileData.GetDbPropertyList();
            builder.ExcelData = _excelData;
            builder.IsBlock = this.IsBlock;
            return builder.Compile();
        }

        protected override void GetExpand()
        {
            // A missing TitleId or Expand value defaults to 1. Otherwise only "Y" gives 1,
            // ignoring case and surrounding spaces, so " y " gives 1 and "N" gives 0.
            if ((_excelData.TitleId == null) || (_excelData.TitleId.Expand == null))
            {
                base.Expand = 1;
                return;
            }

            if ((_excelData.TitleId.Expand.ToUpper().Trim() == "Y"))
            {
                base.Expand = 1;
                return;
            }

            base.Expand = 0;
            return;
        }

        protected override void ReadData()
        {
            CPriceEntity excelReader = new CPriceEntity();
            excelReader.ReadSheetInfo();
            _excelData = excelReader.CPrice;
        }
    }
}
