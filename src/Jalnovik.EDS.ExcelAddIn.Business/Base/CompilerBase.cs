/*
 * Adds the parts of one CPrice entity's VB run-item class to the shared ClassObject. Initialize
 * must run first: it stores the entity that GenSetInputParameterFunc reads, names the class after
 * CANo and fills AllVariables for SaveAllParaList. Most other methods add an override to the class
 * or append lines to a given function. CompileXYTable and CompileFormula only return their
 * functions, which GenComputInternalPara then adds and calls. Subclasses decide the order in
 * Compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.CPrice;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// Writes the VB run-item class of a CPrice entity.
    /// </summary>
    public abstract class CompilerBase
    {
        /// <summary>
        /// Null until Initialize; GenSetInputParameterFunc reads it.
        /// </summary>
        private CPriceSingleEntity _excelData;

        public VBClass ClassObject { get; set; }

        public bool IsBlock { get; set; }

        public string CANo { get; set; }

        public List<EpdRangeInfoDto> RangeConfigList { get; set; }

        public FileTypeFlag FileType { get; set; }

        public List<string> DbPropertyList { get; set; }

        /// <summary>
        /// Null until Initialize, so an earlier SaveAllParaList call throws.
        /// </summary>
        public List<string> AllVariables { get; private set; }

        public abstract string Compile();

        /// <summary>
        /// Names the class and declares the parameters as its fields.
        /// </summary>
        public void Initialize(CPriceSingleEntity excelData)
        {
            _excelData = excelData;
            ClassObject.Name = CANo;
            // Null lists are skipped and missing or empty Name cells dropped. Distinct keeps the
            // first position, so inputs {W, H} and internals {H, Area} give W, H, Area.
            AllVariables = new IEnumerable<EntityBase>[] { excelData.InputParameters, excelData.InputParametersBranch, excelData.InternalParameters, excelData.InternalParametersBranch }
                .Where(o => o != null).SelectMany(o => o).Select(o => o.Data.GetValueOrDefault("Name")).Where(o => !string.IsNullOrEmpty(o)).Distinct().ToList();
            // Each becomes a Public field of type Object when the class is written.
            ClassObject.Variables.AddRange(AllVariables);
        }

        public void GenSetInputParameterFunc()
        {
            VBFunction func = new VBFunction("SetInputParameter") { IsPublic = true, IsOverride = true, IsSub = true };
            foreach (InputParameterEntity parameter in new[] { _excelData.InputParameters, _excelData.InputParametersBranch }.Where(o => o != null).SelectMany(o => o))
            {
                // An empty type means NUMBER. Parsing ignores case, so "string" gives STRING, and
                // unknown text throws ArgumentException.
                PropDataType type = string.IsNullOrEmpty(parameter.DataType) ? PropDataType.NUMBER : Enum.Parse<PropDataType>(parameter.DataType, true);
                // Name W, no type and an empty default give W = GetInputValue("W", 0).
                func.AddStatement(new VBStatementConst($"{parameter.Name} = GetInputValue({VBCodeGenMisc.StringLiteral(parameter.Name)}, {new ValueDecorator().DecorateBomValue(parameter.DefaultValue, type)})"));
            }

            ClassObject.AddFucntion(func);
        }

        /// <summary>
        /// Not added to the class here. XPara is written as an expression, while the X and Y value
        /// texts are written as literals.
        /// </summary>
        public VBFunction CompileXYTable(List<XYTableEntity> list)
        {
            VBFunction func = new VBFunction("ComputeXYTable") { IsPublic = true, IsSub = true };
            foreach (XYTableEntity table in list)
            {
                func.AddStatement(new VBStatementConst($"{table.Name} = XYLookup({table.XPara}, {VBCodeGenMisc.StringLiteral(table.XValues)}, {VBCodeGenMisc.StringLiteral(table.YValues)})"));
            }

            return func;
        }

        /// <summary>
        /// Each formula text is pasted raw as the right-hand side, in list order.
        /// </summary>
        public VBFunction CompileFormula(List<FormulaEntity> list)
        {
            VBFunction func = new VBFunction("ComputeFormula") { IsPublic = true, IsSub = true };
            foreach (FormulaEntity formula in list)
            {
                func.AddStatement(new VBStatementConst($"{formula.PropertyName} = {formula.FormulaDetailLinkupValue}"));
            }

            return func;
        }

        /// <summary>
        /// Adds the XY table and formula functions and the override that calls them.
        /// </summary>
        public void GenComputInternalPara(VBFunction funInternalParam, VBFunction funFormula)
        {
            VBFunction func = new VBFunction("ComputeInternalPara") { IsPublic = true, IsOverride = true, IsSub = true };
            // Adds both functions to the class and calls them in this order, so the XY lookups run
            // before the formulas.
            foreach (VBFunction called in new[] { funInternalParam, funFormula })
            {
                ClassObject.AddFucntion(called);
                func.AddStatement(called.GenCallStatement());
            }

            ClassObject.AddFucntion(func);
        }

        public void CompileLimitation(List<LimitationEntity> list)
        {
            // With no limitations, the class gets no CheckLimitation override at all.
            if (list == null || list.Count == 0)
            {
                return;
            }

            VBFunction func = new VBFunction("CheckLimitation") { IsPublic = true, IsOverride = true, IsSub = true };
            foreach (LimitationEntity limitation in list)
            {
                // The name is passed both as a literal label and as the variable's value; the
                // bounds are pasted raw.
                func.AddStatement(new VBStatementConst($"CheckLimit({VBCodeGenMisc.StringLiteral(limitation.Name)}, {limitation.Name}, {limitation.MinValue}, {limitation.MaxValue})"));
            }

            ClassObject.AddFucntion(func);
        }

        public void SaveAllParaList(VBFunction func)
        {
            AllVariables.ForEach(o => func.AddStatement(new VBStatementConst($"AllParaList({VBCodeGenMisc.StringLiteral(o)}) = {o}")));
        }

        public void GenOutputProertyListFunction()
        {
            // A Function, not a Sub: each DbPropertyList name is stored under its own name as the
            // key, in list order.
            VBFunction func = new VBFunction("GetOutputPropertyList") { IsPublic = true, IsOverride = true, ReturnType = "Dictionary(Of String, Object)" };
            func.AddStatement(new VBStatementConst("Dim list As New Dictionary(Of String, Object)"));
            DbPropertyList.ForEach(o => func.AddStatement(new VBStatementConst($"list({VBCodeGenMisc.StringLiteral(o)}) = {o}")));
            func.AddStatement(new VBStatementConst("Return list"));
            ClassObject.AddFucntion(func);
        }

        public EpdRangeInfoDto GetRangeConfigByFindName(string findName)
        {
            // Returns the first match, or null when no configuration has this find name.
            return RangeConfigList.FirstOrDefault(o => o.RangeFullInfo.FindName == findName);
        }

        public void GenDrawingNumber(List<string> drawingNumbers, VBFunction func)
        {
            drawingNumbers.ForEach(o => func.AddStatement(new VBStatementConst($"Bom.DrawingNos.Add({VBCodeGenMisc.StringLiteral(o)})")));
        }

        /// <summary>
        /// One Bom.Props line per cell of each attached range's entity.
        /// </summary>
        public void CompileBomAssociateRange(Dictionary<string, ConfigableEntity> attached, VBFunction func)
        {
            VBBomItem bom = new VBBomItem();
            foreach (KeyValuePair<string, string> cell in attached.Values.SelectMany(o => o.Data))
            {
                func.AddStatement(bom.GenPropAssignment(cell.Key, cell.Value));
            }
        }
    }
}
