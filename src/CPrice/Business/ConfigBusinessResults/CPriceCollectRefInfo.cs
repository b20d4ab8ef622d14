/*
 * Reference collector for CPrice editors that adds nothing to the base class. It can be created
 * bound to an editor or unbound.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    using Jalnovik.EDS.ExcelAddIn.Business.Base;

    /// <summary>
    ///     CA收集引用信息
    /// </summary>
    /// <remarks></remarks>
    public class CPriceCollectRefInfo : CollectRefInfo
    {
        public CPriceCollectRefInfo() : base()
        {
        }

        public CPriceCollectRefInfo(EditorInterface editor) : base(editor)
        {
        }
    }
}
