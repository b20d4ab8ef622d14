/*
 * Editor for CPrice data that plugs the CPrice reference collector and compile manager into the
 * base editor, both bound to this instance.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    using Jalnovik.EDS.ExcelAddIn.Business.Base;

    /// <summary>
    ///     CA数据保存类
    /// </summary>
    /// <remarks></remarks>
    public class CPriceDbDataSaver : EditorInterface
    {
        public CPriceDbDataSaver() : base()
        {
            this.CollectRefInfo = new CPriceCollectRefInfo(this);
            this.CompileManager = new CPriceCompileManager(this);
        }
    }
}
