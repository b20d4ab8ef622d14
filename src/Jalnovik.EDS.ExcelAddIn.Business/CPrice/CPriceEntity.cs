/*
 * Builds a CPriceSingleEntity from the range configurations held by FileData.Instance and keeps it
 * in the CPrice property. ReadCompileData and ReadSheetInfo both delegate to GetDataInfo, which
 * replaces CPrice with a freshly built entity on every call. GetDataInfo looks up ranges by find
 * name and builds typed entities from cache in a fixed order: input and internal parameters, their
 * property-section additions, branch parameters, limitations, formulas, property titles, tables
 * with their part rows, XY tables, the title id and packaged parts. Order matters because
 * property-title formulas are appended to the formula list built just before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.DataEntity.FM;
using Jalnovik.EDS.ExcelAddIn.Core;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Velririx.EDS.EPD.File.Data;
using System.Linq.Expressions;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    /// <summary>
    /// 成本表主体实体
    /// </summary>
    [Serializable]
    public class CPriceEntity
    {
        /// <summary>
        /// CPrice单元实体
        /// </summary>
        public CPriceSingleEntity CPrice { get; set; }

        /// <summary>
        /// Leaves CPrice null until one of the read methods runs.
        /// </summary>
        public CPriceEntity()
        {
        }

        /// <summary>
        /// 读取编译数据
        /// </summary>
        public CPriceSingleEntity ReadCompileData(FileTypeFlag fileType)
        {
            // Overwrites any previously read entity, so a caller still holding the earlier
            // reference keeps seeing the earlier entity.
            CPrice = GetDataInfo(fileType);
            return CPrice;
        }

        /// <summary>
        /// 读取Sheet信息
        /// </summary>
        public void ReadSheetInfo()
        {
            // Passes the CPrice, PartLast, Recover and Suggest flags combined into one value and
            // stores the result in CPrice instead of returning it, so callers read CPrice
            // afterwards.
            CPrice = GetDataInfo(FileTypeFlag.CPrice | FileTypeFlag.PartLast | FileTypeFlag.Recover | FileTypeFlag.Suggest);
        }

        protected CPriceSingleEntity GetDataInfo(FileTypeFlag fileType)
        {
            CPriceSingleEntity entity = new CPriceSingleEntity();
            // Copies every range configuration value into a new list; the PartInfo filter on
            // tableConfigList further down reads from this list.
            entity.ConfigList = FileData.Instance.RangeConfigInfoCollections.Select(o => o.Value).ToList();
            
            #region 单值输入参数
            //属性区域的单值输入参数
            List<EpdRangeInfoDto> list = entity.GetRangeConfigByFindName("Title");
            //非属性区域的单值输入参数
            list = entity.GetRangeConfigByFindName("Input");
            // Without an Input range InputParameters is left unset here; the property-section loop
            // below creates it on demand.
            if (list != null)
            {
                entity.InputParameters = entity.GetEntityListFromCache<InputParameterEntity>(list);
            }
            #endregion

            #region 单值内部参数
            list = entity.GetRangeConfigByFindName("Internal");
            if (list != null)
            {
                entity.InternalParameters = entity.GetEntityListFromCache<InternalParameterEntity>(list);
            }
            #endregion

            #region 专业属性项参数
            //专业属性项输入参数
            var entityList = entity.GetRangeConfigListByFindName("PropInput");
            if (entityList != null)
            {
                foreach (var obj in entityList)
                {
                    if (obj != null)
                    {
                        // Created lazily so property-section inputs are still collected when no
                        // plain Input range exists; a null read result is treated as an empty
                        // list.
                        if (entity.InputParameters == null) entity.InputParameters = new List<InputParameterEntity>();
                        entity.InputParameters.AddRange(entity.GetEntityListFromCache<InputParameterEntity>(obj) ?? new List<InputParameterEntity>());
                    }
                }
            }
            //专业属性项内部参数
            entityList = entity.GetRangeConfigListByFindName("PropInternal");
            if (entityList != null)
            {
                foreach (var obj in entityList)
                {
                    if (obj != null)
                    {
                        // Same lazy creation as for inputs, so property-section internals are
                        // appended after any plain internal parameters.
                        if (entity.InternalParameters == null) entity.InternalParameters = new List<InternalParameterEntity>();
                        entity.InternalParameters.AddRange(entity.GetEntityListFromCache<InternalParameterEntity>(obj) ?? new List<InternalParameterEntity>());
                    }
                }
            }
            #endregion

            #region 公式隐含参数
            //隐含参数输入参数
            list = entity.GetRangeConfigByFindName("InputBranch");
            if (list != null)
            {
                // Branch parameters are kept in lists separate from the main input and internal
                // parameters.
                entity.InputParametersBranch = entity.GetEntityListFromCache<InputParameterEntity>(list);
            }
            //隐含参数内部参数
            list = entity.GetRangeConfigByFindName("InternalBranch");
            if (list != null)
            {
                entity.InternalParametersBranch = entity.GetEntityListFromCache<InternalParameterEntity>(list);
            }
            #endregion

            #region 边界输出值列表
            //单值边界输出值列表
            list = entity.GetRangeConfigByFindName("Limitation");
            entity.Limitation = entity.GetEntityListFromCache<LimitationEntity>(list);
            #endregion

            #region 输出参数
            //单值输出参数
            list = entity.GetRangeConfigByFindName("Formula");
            // Plain formulas come first; property formulas and then property-title formulas are
            // appended after them.
            entity.Formulas = entity.GetEntityListFromCache<FormulaEntity>(list);

            var formulaEntityList = entity.GetRangeConfigListByFindName("PropFormula");
            List<FormulaEntity> propFormulaList = new List<FormulaEntity>();
            if (formulaEntityList != null)
            {
                foreach (var obj in formulaEntityList)
                {
                    if (entity.Formulas == null) entity.Formulas = new List<FormulaEntity>();
                    var items = entity.GetEntityListFromCache<FormulaEntity>(obj);
                    if (items != null)
                    {
                        // Rows are sorted within each property range, and every item is flagged as
                        // a property formula before being collected.
                        items = items.OrderBy(o => o.RowIndex).ToList();
                        items.ForEach(o => { o.IsPropFormula = true; });
                        propFormulaList.AddRange(items);
                    }
                }
            }
            // A second sort orders across all property ranges: ranges with rows [5,3] and [4] give
            // [3,5] and [4], are collected as [3,5,4] and end as [3,4,5]; OrderBy is stable, so
            // equal row indexes keep their collected order.
            propFormulaList = propFormulaList.OrderBy(o => o.RowIndex).ToList();
            // Ensures the list exists even when neither Formula nor PropFormula ranges were found,
            // since the title loop below adds to it.
            if (entity.Formulas == null) entity.Formulas = new List<FormulaEntity>();
            entity.Formulas.AddRange(propFormulaList);
            var propTitleEntityList = entity.GetRangeConfigListByFindName("PropTitle");
            // Created up front so the loop over property titles below runs over an empty list
            // rather than null.
            if (entity.PropTitleRangeEntities == null) entity.PropTitleRangeEntities = new List<PropTitleRangeEntity>();
            if (propTitleEntityList != null)
            {
                //获取专业属性节输出项

                foreach (var obj in propTitleEntityList)
                {
                    entity.PropTitleRangeEntities.AddRange(entity.GetEntityListFromCache<PropTitleRangeEntity>(obj) ?? new List<PropTitleRangeEntity>());
                }
            }
            foreach (var r in entity.PropTitleRangeEntities)
            {
                // Only titles carrying an internal parameter yield a formula; for PropId 7 the new
                // formula is named PartPropAssignDic(7), stores "7" under ID and reuses the
                // title's row range. These follow the sorted property formulas, in title order.
                if (!String.IsNullOrEmpty(r.PropInternalPara))
                {
                    FormulaEntity formula = new FormulaEntity();
                    formula.PropertyName = $"PartPropAssignDic({r.PropId})";
                    formula.FormulaDetailLinkupValue = r.PropInternalPara;
                    formula.Data["ID"] = $"{r.PropId}";
                    formula.RowRange = r.RowRange;
                    formula.IsPropFormula = true;
                    entity.Formulas.Add(formula);
                }
                
            }
            

            #endregion

            #region 表格区域
            //普通表格
            List<EpdRangeInfoDto> tableRangeInfoList = entity.GetRangeConfigByFindName("Table");
            entity.TableEntitys = entity.GetEntityListFromCache<TableEntityBase>(tableRangeInfoList);
            //XY表
            List<EpdRangeInfoDto> partRangeInfoList = entity.GetRangeConfigByFindName("PartInfo");
            // Configurations tied to the PartInfo range with IsFix equal to 0; each is attached to
            // every part read below.
            var tableConfigList = entity.ConfigList.Where(p => p.RangeFullInfo.AssociateRange == "PartInfo" && p.RangeFullInfo.IsFix == 0).ToList();
            if (entity.TableEntitys != null)
            {
                foreach (TableEntityBase tableEntity in entity.TableEntitys)
                {
                    // A table without sub-entities reads its parts within its own row range;
                    // otherwise each sub-entity reads parts within its own row range and the table
                    // itself gets no part list here.
                    if (tableEntity.SubEntityList == null || !tableEntity.SubEntityList.Any())
                    {
                        tableEntity.PartInfoList = FileEntity.GetEntityListFromCache<PartInfoBase>(partRangeInfoList, tableEntity.RowRange);
                        foreach (var part in tableEntity.PartInfoList)
                        {
                            if (tableConfigList != null && tableConfigList.Count > 0)
                            {
                                foreach (var table in tableConfigList)
                                {
                                    entity.CheckAttachRangeConfig(table, partRangeInfoList);
                                    // Only the first entity found within the part's row range is
                                    // kept, and a name already in DataConfigableRang is not
                                    // replaced, so the first configuration with a given name wins.
                                    var dataConfigItem = FileEntity.GetEntityListFromCache<ConfigableEntity>(table, part.RowRange).FirstOrDefault();
                                    if (dataConfigItem != null && !part.DataConfigableRang.Keys.Contains(table.RangeFullInfo.Name))
                                    {
                                        part.DataConfigableRang.Add(table.RangeFullInfo.Name, dataConfigItem);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var tableEntitySub in tableEntity.SubEntityList)
                        {
                            // Same part and configuration attachment as the branch above, scoped
                            // to each sub-entity's row range.
                            tableEntitySub.PartInfoList = FileEntity.GetEntityListFromCache<PartInfoBase>(partRangeInfoList, tableEntitySub.RowRange);
                            foreach (var part in tableEntitySub.PartInfoList)
                            {
                                if (tableConfigList != null && tableConfigList.Count > 0)
                                {
                                    foreach (var table in tableConfigList)
                                    {
                                        entity.CheckAttachRangeConfig(table, partRangeInfoList);
                                        var dataConfigItem = FileEntity.GetEntityListFromCache<ConfigableEntity>(table, part.RowRange).FirstOrDefault();
                                        if (dataConfigItem != null && !part.DataConfigableRang.Keys.Contains(table.RangeFullInfo.Name))
                                        {
                                            part.DataConfigableRang.Add(table.RangeFullInfo.Name, dataConfigItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Defaults to an empty list so XyTableEntities is non-null when no XYTable range
            // exists.
            entity.XyTableEntities = new List<XYTableEntity>();
            list = entity.GetRangeConfigByFindName("XYTable");
            if (list != null)
            {
                entity.XyTableEntities = entity.GetEntityListFromCache<XYTableEntity>(list);
            }
            #endregion
            // Keeps only the first title entity; the value is null when the lookup yields no list
            // or an empty one.
            entity.TitleId = entity.GetEntityListFromCache<TitleCAEntity>(entity.GetRangeConfigByFindName("TitleId"))?.FirstOrDefault();
            entity.PackagedPartEntitys = entity.GetEntityListFromCache<PackagedPartEntity>(entity.GetRangeConfigByFindName("PackagedPart"));
            return entity;
        }
    }
}
