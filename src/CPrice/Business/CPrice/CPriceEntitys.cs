/*
 * Holds everything read from one CPrice sheet and is passed to CPriceCodeBuilder. The builder uses
 * Formulas, XyTableEntities, Limitation, TableEntitys and PackagedPartEntitys, while the compile
 * manager reads only TitleId's Expand flag. Null Formulas, TableEntitys and PackagedPartEntitys
 * are each skipped by the builder.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    using Jalnovik.EDS.ExcelAddIn.Business.Base;
    using Jalnovik.EDS.ExcelAddIn.DataEntity.FM;
    using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///     CPrice的数据实体
    /// </summary>
    /// <remarks></remarks>
    [Serializable()]
    public class CPriceSingleEntity : FileEntity
    {
        public CPriceSingleEntity() : base()
        {
        }

        public TitleCAEntity Title { get; set; }

        /// <summary>
        /// A missing TitleId, or an Expand value of "Y" in any case with surrounding spaces
        /// ignored, makes the compile manager set Expand to 1.
        /// </summary>
        public TitleCAEntity TitleId { get; set; }

        public List<LimitationEntity> Limitation { get; set; }

        public List<InputParameterEntity> InputParameters { get; set; }

        public List<InternalParameterEntity> InternalParameters { get; set; }

        public List<InputParameterEntity> InputParametersMainBranch { get; set; }

        public List<InternalParameterEntity> InternalParametersMainBranch { get; set; }

        public List<InputParameterEntity> InputParametersBranch { get; set; }

        public List<PropTitleRangeEntity> PropTitleRangeEntities { get; set; }

        public List<InternalParameterEntity> InternalParametersBranch { get; set; }

        public List<FormulaEntity> Formulas { get; set; }

        public List<TableEntityBase> TableEntitys { get; set; }

        public List<PackagedPartEntity> PackagedPartEntitys { get; set; }

        public List<XYTableEntity> XyTableEntities { get; set; }
    }
}
