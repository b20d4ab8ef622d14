/*
 * Generates the VB Subs that pick a part from a table entity's condition rows and then write the
 * part's props. ComplieConditionResultList builds one Sub with an If/ElseIf branch per
 * ConditionResult and hands each branch body to a CompileResult through its Data property.
 * CompileForTableEntitySeem names that Sub SelectPart_<row>, adds a call to it in the owner
 * function and returns the entity's table type cells. CompileForLeftMostEntityOfPartInfo later
 * writes those cells ahead of a part's own cells. ValueDecorator turns every cell value into a VB
 * expression.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.Core.Data;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// Writes the code of a condition's results, and of all conditions being false.
    /// </summary>
    public abstract class CompileResult
    {
        /// <summary>
        /// Set by ComplieConditionResultList.Compile to the current condition just before each
        /// GenResultCode call, so after a compile it holds the last condition.
        /// </summary>
        public ConditionResult Data { get; set; }

        /// <summary>
        /// Writes one branch body into stmts; the only call shown passes false for isFormula3D, and
        /// TableEntityReturnValueParser ignores it.
        /// </summary>
        public abstract void GenResultCode(VBCompoundStatement stmts, bool isFormula3D);

        /// <summary>
        /// Whatever is added here becomes the Else body; if nothing is added, the caller writes no
        /// Else.
        /// </summary>
        public abstract void GenAllConditionFalseCode(VBCompoundStatement stmts);
    }

    /// <summary>
    /// Writes a table entity's condition results as Bom return values.
    /// </summary>
    public class TableEntityReturnValueParser<T> : CompileResult where T : PartInfoBase
    {
        public TableEntityReturnValueParser(string rangeName)
        {
            RangeName = rangeName;
        }

        public string RangeName { get; }

        /// <summary>
        /// When true, CompileForTableEntitySeem copies the entity's cells into AssistantInfo and
        /// ends the SelectPart Sub with Bom.IsDelete = True.
        /// </summary>
        public bool IsDeleteId { get; set; }

        /// <summary>
        /// The part info that the Sub fills.
        /// </summary>
        public T AssistantInfo { get; set; }

        /// <summary>
        /// Values are decorated as STRING, so key Color with value Red gives
        /// Bom.ReturnValues("Color") = "Red", while V:Width gives = Width.
        /// </summary>
        public override void GenResultCode(VBCompoundStatement stmts, bool isFormula3D)
        {
            foreach (var result in Data.Results)
            {
                stmts.AddStatement(new VBStatementConst($"Bom.ReturnValues({VBCodeGenMisc.StringLiteral(result.Key)}) = {new ValueDecorator().DecorateBomValue(result.Value, PropDataType.STRING)}"));
            }
        }

        /// <summary>
        /// Leaving the Sub here means lines appended after End If, such as Bom.IsDelete = True, run
        /// only when some condition matched.
        /// </summary>
        public override void GenAllConditionFalseCode(VBCompoundStatement stmts)
        {
            stmts.AddStatement(new VBStatementConst("Exit Sub"));
        }
    }

    /// <summary>
    /// Writes a Sub named FunctionNamePrefix with one If/ElseIf branch per condition.
    /// </summary>
    public class ComplieConditionResultList
    {
        public VBClass ClassObject { get; set; }

        public List<ConditionResult> DataList { get; set; }

        public List<string> VariableList { get; set; }

        public string FunctionNamePrefix { get; set; }

        public CompileResult ResultDealer { get; set; }

        /// <summary>
        /// The Sub is registered in ClassObject before any check, so an empty DataList still yields
        /// an empty Sub. Two conditions A and B produce If A Then, ElseIf B Then, an optional Else
        /// and End If.
        /// </summary>
        public VBFunction Compile()
        {
            VBFunction func = new VBFunction(FunctionNamePrefix) { IsPublic = true, IsSub = true };
            ClassObject.AddFucntion(func);
            // Returning early keeps a lone Else or End If out of an empty Sub.
            if (DataList == null || DataList.Count == 0)
            {
                return func;
            }

            for (int i = 0; i < DataList.Count; i++)
            {
                VBCompoundStatement branch = new VBCompoundStatement($"{(i == 0 ? "If" : "ElseIf")} {DataList[i].Condition} Then");
                // The dealer reads the condition from Data, so this must be set before
                // GenResultCode.
                ResultDealer.Data = DataList[i];
                ResultDealer.GenResultCode(branch, false);
                func.AddStatement(branch);
            }

            VBCompoundStatement otherwise = new VBCompoundStatement("Else");
            ResultDealer.GenAllConditionFalseCode(otherwise);
            if (otherwise.Statements.Count > 0)
            {
                func.AddStatement(otherwise);
            }

            // Written as a plain line in the Sub body, level with the If, ElseIf and Else headers.
            func.AddStatement(new VBStatementConst("End If"));
            return func;
        }
    }

    /// <summary>
    /// Writes the SelectPart Sub of a table entity.
    /// </summary>
    public class CompileForTableEntitySeem<T> where T : TableEntityBase
    {
        public CompileForTableEntitySeem(string rangeName)
        {
            RangeName = rangeName;
        }

        public string RangeName { get; }

        public VBClass ClassObject { get; set; }

        public List<string> VariableList { get; set; }

        public VBFunction OwnerFunct { get; set; }

        public TableEntityReturnValueParser<PartInfoBase> ResultValueParser { get; set; }

        public Result Compile(T ent)
        {
            if (ResultValueParser.IsDeleteId)
            {
                // A new dictionary built from ent.Data, so later edits to AssistantInfo.Data leave
                // the entity's cells unchanged.
                ResultValueParser.AssistantInfo = new PartInfoBase { Data = new Dictionary<string, string>(ent.Data) };
            }

            // The name uses the first row of the entity's range: an entity on rows 12-15 gets
            // SelectPart_12.
            ComplieConditionResultList conditions = new ComplieConditionResultList { ClassObject = ClassObject, DataList = ent.Condition, VariableList = VariableList, FunctionNamePrefix = "SelectPart_" + ent.RowIndex, ResultDealer = ResultValueParser };
            VBFunction func = conditions.Compile();
            OwnerFunct.AddStatement(func.GenCallStatement());
            if (ResultValueParser.IsDeleteId)
            {
                // Appended after End If, so it runs only when some branch matched.
                func.AddStatement(new VBStatementConst("Bom.IsDelete = True"));
            }

            // Id is left unset here, so GenPNAssginment writes nothing until a caller sets it.
            // Delete-id tables stop further compiling, and the Remark, Condition and ID cells are
            // kept out of the table type cells.
            return new Result
            {
                PartInfoFunction = func,
                IsContinueCompile = !ResultValueParser.IsDeleteId,
                TableTypeDictionary = ent.Data.Where(o => o.Key != "Remark" && o.Key != "Condition" && o.Key != "ID").ToDictionary(o => o.Key, o => o.Value)
            };
        }

        /// <summary>
        /// The SelectPart Sub and what the part info compile needs of the entity.
        /// </summary>
        public class Result
        {
            public string Id { get; set; }

            public VBFunction PartInfoFunction { get; set; }

            public bool IsContinueCompile { get; set; }

            public Dictionary<string, string> TableTypeDictionary { get; set; }

            /// <summary>
            /// Appends Bom.ID at the end of the SelectPart Sub, after End If, and only when Id is
            /// non-empty.
            /// </summary>
            public void GenPNAssginment()
            {
                if (!string.IsNullOrEmpty(Id))
                {
                    PartInfoFunction.AddStatement(new VBStatementConst($"Bom.ID = {VBCodeGenMisc.StringLiteral(Id)}"));
                }
            }
        }
    }

    /// <summary>
    /// Writes a part's props: the table type cells, then the part's own cells.
    /// </summary>
    public class CompileForLeftMostEntityOfPartInfo<T> where T : PartInfoBase
    {
        public CompileForLeftMostEntityOfPartInfo(string rangeName)
        {
            RangeName = rangeName;
        }

        public string RangeName { get; }

        public VBBomItem BomVariable { get; set; }

        public VBFunction OwnerFunction { get; set; }

        public Dictionary<string, string> TableTypeDictionary { get; set; }

        /// <summary>
        /// Table {Type: A} and part {ID: 7, Size: V:W} give Bom.Props("Type") = "A" and then
        /// Bom.Props("Size") = W. A key in both gets two lines, the part's last.
        /// </summary>
        public void Compile(T part)
        {
            foreach (KeyValuePair<string, string> cell in TableTypeDictionary.Concat(part.Data.Where(o => o.Key != "ID" && o.Key != "ParaTo")))
            {
                OwnerFunction.AddStatement(BomVariable.GenPropAssignment(cell.Key, cell.Value));
            }
        }
    }

    /// <summary>
    /// The comment above a SelectPart Sub: the range, the entity's rows and its cells.
    /// </summary>
    public class GenAnnotationInfoForEntity
    {
        private readonly string _rangeName;

        private readonly EntityBase _entity;

        public GenAnnotationInfoForEntity(string rangeName, EntityBase entity)
        {
            _rangeName = rangeName;
            _entity = entity;
        }

        /// <summary>
        /// Range Table, rows 3-5 and cells {A: 1, B: 2} give "Table rows 3-5: A=1; B=2", with cells
        /// in dictionary order.
        /// </summary>
        public string GenAnnotation()
        {
            return $"{_rangeName} rows {_entity.RowRange.First}-{_entity.RowRange.Last}: {string.Join("; ", _entity.Data.Select(o => o.Key + "=" + o.Value))}";
        }
    }

    public class ValueDecorator
    {
        /// <summary>
        /// A cell value as VB: "V:x" gives x, a NUMBER as written (empty as 0), a STRING as a literal.
        /// </summary>
        public string DecorateBomValue(string value, PropDataType type)
        {
            if (value != null && value.StartsWith("V:"))
            {
                return value.Substring(2);
            }

            return type == PropDataType.NUMBER ? (string.IsNullOrEmpty(value) ? "0" : value) : VBCodeGenMisc.StringLiteral(value);
        }
    }
}
