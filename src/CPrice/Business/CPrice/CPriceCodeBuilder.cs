/*
 * Generates the source of a VB class that derives from CPriceRunItem, using one parsed CPrice
 * sheet held in ExcelData. Compile runs a fixed sequence. It builds the class shell and the
 * overriding SelectSubPart sub and initialises the base compiler. It then emits input parameters,
 * internal parameters with formulas, and limitations, followed by one part-info function per table
 * row that is not commented out. Last come the ComputeFM sub for packaged parts and the output
 * property list. SelectSubPart is shared by all of these steps, and PackCompileResult lets the
 * condition compiler reuse FmItemCodeBuild for conditional packaged parts.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.CPrice
{
    using Jalnovik.EDS.ExcelAddIn.Business.Base;
    using Jalnovik.EDS.ExcelAddIn.Commons;
    using Jalnovik.EDS.ExcelAddIn.Core.Const;
    using Jalnovik.EDS.ExcelAddIn.Core.Data;
    using Jalnovik.EDS.ExcelAddIn.Core.Utils;
    using Jalnovik.EDS.ExcelAddIn.DataEntity.FM;
    using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Before Compile, ExcelData must be set. The caller must also set CANo, RangeConfigList,
    /// FileType, DbPropertyList and IsBlock, as CPriceCompileManager does.
    /// </summary>
    public class CPriceCodeBuilder : CompilerBase
    {
        public CPriceCodeBuilder()
        {
        }

        private VBFunction FunSetInputParam { get; set; }

        /// <summary>
        /// Created by CreateOverridesFunction. It is the owner function for every table-row compile
        /// and is passed to SaveAllParaList, so it must exist before those steps run.
        /// </summary>
        private VBFunction FunSelectSubPart { get; set; }

        public CPriceSingleEntity ExcelData { get; set; }

        public override string Compile()
        {
            // CreateClass replaces ClassObject, so it must come first; the following step adds
            // SelectSubPart to that class.
            CreateClass();
            CreateOverridesFunction();
            Initialize(ExcelData);
            base.GenSetInputParameterFunc();
            // XY tables are compiled only together with formulas. With null or empty Formulas, no
            // internal-parameter computation is generated, even when XY tables exist.
            if (((ExcelData.Formulas != null) && (ExcelData.Formulas.Count > 0)))
            {
                VBFunction funInternalParam = base.CompileXYTable(ExcelData.XyTableEntities);
                VBFunction funFormula = base.CompileFormula(ExcelData.Formulas);
                base.GenComputInternalPara(funInternalParam, funFormula);
            }

            CompileLimitation(ExcelData.Limitation);
            // Receives SelectSubPart after the parameters and limitations have been compiled and
            // before the table rows add their code to the same sub.
            base.SaveAllParaList(FunSelectSubPart);
            CompileTableEntities(ExcelData.TableEntitys);
            CompilePackageParts(ExcelData.PackagedPartEntitys);
            base.GenOutputProertyListFunction();
            return base.ClassObject.GenCode();
        }

        private void CompileTableEntities(List<TableEntityBase> listEnt)
        {
            // A null list compiles nothing. A row that has sub-entities is replaced by them, so
            // the parent row itself produces no code.
            foreach (TableEntityBase ent in listEnt ?? new List<TableEntityBase>())
            {
                if (((ent.SubEntityList != null) && (ent.SubEntityList.Count > 0)))
                {
                    foreach (TableEntityBase subEnt in ent.SubEntityList)
                    {
                        CompileTableEntity(subEnt);
                    }
                }
                else
                {
                    CompileTableEntity(ent);
                }
            }
        }

        private void CompileTableEntity(TableEntityBase tableEnt)
        {
            // A row is treated as commented out when its Remark property, or its "Remark" data
            // cell, starts with "//". For example, a Remark of "//old" produces no code for that
            // row.
            if ((!string.IsNullOrEmpty(tableEnt.Remark) && tableEnt.Remark.StartsWith("//")))
            {
                return;
            }
            else
            {
                if ((tableEnt.Data.ContainsKey("Remark") && (!string.IsNullOrEmpty(tableEnt.Data["Remark"]) && tableEnt.Data["Remark"].StartsWith("//"))))
                {
                    return;
                }
            }

            // Each row gets a fresh compiler that shares the class, the variable list and
            // SelectSubPart, so the code for every row lands in one class.
            CompileForTableEntitySeem<TableEntityBase> Compile = new CompileForTableEntitySeem<TableEntityBase>(base.GetRangeConfigByFindName("Table").RangeFullInfo.Name);
            Compile.ClassObject = base.ClassObject;
            Compile.VariableList = base.AllVariables;
            Compile.OwnerFunct = FunSelectSubPart;
            string partInfoRangeName = base.GetRangeConfigByFindName("PartInfo").RangeFullInfo.Name;
            TableEntityReturnValueParser<PartInfoBase> Parser = new TableEntityReturnValueParser<PartInfoBase>(partInfoRangeName);
            PartInfoBase partInfo = null;
            // For table types accepted by SystemKey.IsDeleteId, no part info is attached.
            // Otherwise the first PartInfoList entry drives the row's result, so the list must
            // then hold at least one element.
            Parser.IsDeleteId = SystemKey.IsDeleteId(tableEnt.TableType);
            if ((Parser.IsDeleteId == false))
            {
                partInfo = tableEnt.PartInfoList[0];
                Parser.AssistantInfo = partInfo;
            }

            Compile.ResultValueParser = Parser;
            CompileForTableEntitySeem<TableEntityBase>.Result retValue = Compile.Compile(tableEnt);
            // The part-info "ID" column, when present, becomes the result's Id before part-number
            // assignment is generated. Otherwise Id is null.
            if ((Parser.AssistantInfo.Data.ContainsKey("ID") == true))
            {
                retValue.Id = Parser.AssistantInfo.Data["ID"];
            }
            else
            {
                retValue.Id = null;
            }

            retValue.GenPNAssginment();
            retValue.PartInfoFunction.Annotation = new VBStatementAnnotation(new GenAnnotationInfoForEntity(partInfoRangeName, tableEnt).GenAnnotation());
            // BOM statements are appended to the row's function only when the row compiler reports
            // that compilation should continue.
            if ((retValue.IsContinueCompile == true))
            {
                VBBomItem Bom = new VBBomItem();
                VBFunction func = retValue.PartInfoFunction;
                if (!string.IsNullOrEmpty(Parser.AssistantInfo.ParaTo))
                {
                    // ParaTo is parsed with "," and ">" as separators. Each pair becomes a
                    // TempParams assignment on the BOM item, and the value is inserted verbatim as
                    // code. A leading "V:" is stripped, so key A with value "V:Len" yields
                    // Name.TempParams("A") = Len.
                    Dictionary<string, string> paraToValues = SerializationHelper.ParseParaTo(Parser.AssistantInfo.ParaTo, ",", ">");
                    foreach (KeyValuePair<string, string> item in paraToValues)
                    {
                        VBStatement statement = new VBStatementConst(Bom.Name + ".TempParams(\"" + item.Key + "\") = " + (item.Value.StartsWith("V:") == true ? item.Value.Substring(2) : item.Value));
                        func.AddStatement(statement);
                    }
                }

                // The part-info columns are compiled into the same row function with their own BOM
                // variable, using the table-type map from the row result.
                CompileForLeftMostEntityOfPartInfo<PartInfoBase> PartInfoCompile = new CompileForLeftMostEntityOfPartInfo<PartInfoBase>(base.GetRangeConfigByFindName("PartInfo").RangeFullInfo.Name);
                PartInfoCompile.BomVariable = new VBBomItem();
                PartInfoCompile.OwnerFunction = func;
                PartInfoCompile.TableTypeDictionary = retValue.TableTypeDictionary;
                PartInfoCompile.Compile(Parser.AssistantInfo);
                Bom.GenComputePartNumberCodeSnap(func, "", null);
                // With conditions, one drawing number is built for each condition line that has a
                // PN result. It is the part number without trailing underscores joined to the PN
                // without leading underscores, so "ABC_" and "_01" give "ABC01". Lines where
                // either value is empty add nothing. Without conditions, the bare part number is
                // used.
                List<string> drawNoList = new List<string>();
                if (tableEnt.Condition != null)
                {
                    foreach (ConditionResult line in tableEnt.Condition)
                    {
                        CustomKeyValuePair drawNoPair = line.Results.Where(p => p.Key == "PN").FirstOrDefault();
                        if (drawNoPair != null)
                        {
                            string partNumber = drawNoPair.Value;
                            if ((!string.IsNullOrEmpty(Parser.AssistantInfo.PartNumber) && !string.IsNullOrEmpty(partNumber)))
                            {
                                drawNoList.Add(Parser.AssistantInfo.PartNumber.TrimEnd(new char[] {'_'}) + partNumber.TrimStart((new char[] {'_'})));
                            }
                        }
                    }
                }
                else
                {
                    drawNoList.Add(Parser.AssistantInfo.PartNumber);
                }

                base.GenDrawingNumber(drawNoList, func);
                base.CompileBomAssociateRange(partInfo.DataConfigableRang, func);
            }
        }

        private void CreateClass()
        {
            base.ClassObject = new VBClass();
            base.ClassObject.AddUsing("System");
            base.ClassObject.AddUsing("System.Collections");
            base.ClassObject.AddUsing("System.Collections.Generic");
            base.ClassObject.AddUsing("Microsoft.VisualBasic.Information");
            base.ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.FunctionLibrary");
            base.ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.Business.RunItemBase");
            base.ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.Core.Data");
            //对象名写死
            base.ClassObject.Namespace = "AAA";
            base.ClassObject.IsPublic = true;
            // The block flag is copied from the builder into the generated class.
            base.ClassObject.IsBlock = this.IsBlock;
            base.ClassObject.BaseClass = "CPriceRunItem";
        }

        private void CreateOverridesFunction()
        {
            // SelectSubPart is a public overriding Sub of the base run item. It is registered on
            // the class at once, so statements added to it later still appear in the output.
            FunSelectSubPart = new VBFunction("SelectSubPart");
            FunSelectSubPart.IsPublic = true;
            FunSelectSubPart.IsOverride = true;
            FunSelectSubPart.IsSub = true;
            base.ClassObject.AddFucntion(FunSelectSubPart);
        }

        private void CompilePackageParts(List<PackagedPartEntity> packageParts)
        {
            // ComputeFM is generated only when at least one packaged part exists. It then calls
            // one SelectParkPart_<ID> sub per part, in list order.
            if (((packageParts == null) || (packageParts.Count == 0)))
            {
                return;
            }

            VBFunction computeFM = new VBFunction("ComputeFM");
            computeFM.IsPublic = true;
            computeFM.IsOverride = true;
            computeFM.IsSub = true;
            this.ClassObject.AddFucntion(computeFM);
            foreach (PackagedPartEntity parkitem in packageParts)
            {
                CompliePackItem(parkitem, computeFM);
            }
        }

        private void CompliePackItem(PackagedPartEntity parkitem, VBFunction computeFM)
        {
            // Dots in the ID become underscores in the sub name, so ID "1.2" gives
            // SelectParkPart_1_2. The call is added to ComputeFM before the sub's body is built.
            VBFunction SelectParkPart = new VBFunction(string.Format("SelectParkPart_{0}", parkitem.ID.Replace('.', '_')));
            SelectParkPart.IsPublic = true;
            SelectParkPart.IsSub = true;
            computeFM.Body.AddStatement(SelectParkPart.GenCallStatement());
            // Without conditions, the sub is added directly with fixed FM item code. With
            // conditions, the condition compiler generates the functions under the same name
            // prefix, and PackCompileResult writes the FM item code for each result.
            if ((parkitem.Condition == null))
            {
                this.ClassObject.AddFucntion(SelectParkPart);
                FmItemCodeBuild(parkitem, SelectParkPart.Body);
            }
            else
            {
                ComplieConditionResultList listCompile = new ComplieConditionResultList();
                CompileResult resultDealer = new PackCompileResult(parkitem);
                listCompile.ClassObject = this.ClassObject;
                listCompile.DataList = parkitem.Condition;
                listCompile.VariableList = base.AllVariables;
                listCompile.FunctionNamePrefix = string.Format("SelectParkPart_{0}", parkitem.ID.Replace('.', '_'));
                listCompile.ResultDealer = resultDealer;
                listCompile.Compile();
            }
        }

        /// <summary>
        /// 封装件代码
        /// </summary>
        /// <param name="parkitem"></param>
        /// <param name="stmts"></param>
        /// <remarks></remarks>
        public static void FmItemCodeBuild(PackagedPartEntity parkitem, VBCompoundStatement stmts)
        {
            // The generated statements create an FMItem in an fmItem variable, set each text field
            // as a string literal, and add the item to Bom. The emitted code refers to fmItem and
            // Bom, which must be in scope where it runs.
            stmts.AddStatement(new VBStatementConst("fmItem = new FMItem()"));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.ID = {0} ", VBCodeGenMisc.StringLiteral(parkitem.ID))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.DrawingNo = {0} ", VBCodeGenMisc.StringLiteral(parkitem.DrawingNo))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.ChildPartNo = {0} ", VBCodeGenMisc.StringLiteral(parkitem.ChildPartNo))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.Description = {0} ", VBCodeGenMisc.StringLiteral(parkitem.Description))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.TotalRange = {0} ", VBCodeGenMisc.StringLiteral(parkitem.TotalRange))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.VolumeScale = {0} ", VBCodeGenMisc.StringLiteral(parkitem.VolumeScale))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.PackBox = {0} ", VBCodeGenMisc.StringLiteral(parkitem.PackBox))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.MainPart = {0} ", VBCodeGenMisc.StringLiteral(parkitem.MainPart))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.ToPackNo = {0} ", VBCodeGenMisc.StringLiteral(parkitem.ToPackNo))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.ToCount = {0} ", VBCodeGenMisc.StringLiteral(parkitem.ToCount))));
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.Remark = {0} ", VBCodeGenMisc.StringLiteral(parkitem.Remark))));
            // Order is emitted as a numeric value rather than as a string literal.
            stmts.AddStatement(new VBStatementConst(string.Format("fmItem.Order = {0} ", new ValueDecorator().DecorateBomValue(parkitem.Order, PropDataType.NUMBER))));
            stmts.AddStatement(new VBStatementConst(string.Format("Bom.AddFMItem(fmItem) ", VBCodeGenMisc.StringLiteral(parkitem.Remark))));
        }
    }

    /// <summary>
    /// Result handler for conditional packaged parts. For each condition result it writes FM item
    /// code built from that result's values. When all conditions are false, it emits nothing.
    /// </summary>
    internal class PackCompileResult : CompileResult
    {
        private PackagedPartEntity PartEntiy;

        public PackCompileResult(PackagedPartEntity partEntiy)
        {
            this.PartEntiy = partEntiy;
        }

        public override void GenResultCode(VBCompoundStatement stmts, bool isFormula3D)
        {
            FmCodeBuild(stmts);
        }

        private void FmCodeBuild(VBCompoundStatement stmts)
        {
            // This overwrites fields on the shared entity, so each result replaces the values of
            // the previous one. A key missing from the results sets its field to an empty string.
            this.PartEntiy.TotalRange = GetValue(base.Data.Results, "TotalRange");
            this.PartEntiy.VolumeScale = GetValue(base.Data.Results, "VolumeScale");
            this.PartEntiy.PackBox = GetValue(base.Data.Results, "PackBox");
            this.PartEntiy.MainPart = GetValue(base.Data.Results, "MainPart");
            this.PartEntiy.ToPackNo = GetValue(base.Data.Results, "ToPackNo");
            this.PartEntiy.ToCount = GetValue(base.Data.Results, "ToCount");
            this.PartEntiy.Remark = GetValue(base.Data.Results, "Remark");
            CPriceCodeBuilder.FmItemCodeBuild(this.PartEntiy, stmts);
        }

        public override void GenAllConditionFalseCode(VBCompoundStatement stmts)
        {
        }

        /// <summary>
        /// Returns the value of the first entry whose key matches exactly (case-sensitive). A null
        /// list or no match gives an empty string.
        /// </summary>
        private string GetValue(List<CustomKeyValuePair> results, string key)
        {
            if ((results == null))
            {
                return string.Empty;
            }

            foreach (CustomKeyValuePair item in results)
            {
                if ((item.Key == key))
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }
    }
}
