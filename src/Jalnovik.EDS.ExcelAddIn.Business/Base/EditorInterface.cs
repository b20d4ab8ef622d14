using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// An editor of the workbook in FileData, with its reference collector and compile manager.
    /// </summary>
    public class EditorInterface
    {
        public CollectRefInfo CollectRefInfo { get; set; }

        public CompilerMangaerBase CompileManager { get; set; }

        public string PCNo => FileData.Instance.PCNo;

        public List<EpdRangeInfoDto> RangeConfigInfo => FileData.Instance.RangeConfigInfoCollections.Values.ToList();

        public List<string> GetDbPropertyList()
        {
            return FileData.Instance.DbPropertyList;
        }
    }

    /// <summary>
    /// Collects the references of an editor.
    /// </summary>
    public class CollectRefInfo
    {
        public CollectRefInfo()
        {
        }

        public CollectRefInfo(EditorInterface editor)
        {
            Editor = editor;
        }

        public EditorInterface Editor { get; }
    }

    /// <summary>
    /// Reads an editor's sheet and compiles it.
    /// </summary>
    public abstract class CompilerMangaerBase
    {
        protected CompilerMangaerBase(EditorInterface data)
        {
            CompileData = data;
        }

        public EditorInterface CompileData { get; }

        public FileTypeFlag CurrentFileType { get; set; }

        public bool IsBlock { get; set; }

        public int Expand { get; protected set; }

        /// <summary>
        /// Reads the data, sets Expand and returns the compiled code.
        /// </summary>
        public string Compile()
        {
            ReadData();
            GetExpand();
            return CompileCode();
        }

        protected abstract void ReadData();

        protected abstract void GetExpand();

        protected abstract string CompileCode();
    }
}
