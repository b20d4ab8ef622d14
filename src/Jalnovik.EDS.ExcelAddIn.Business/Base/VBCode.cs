/*
 * Builds VB source text. Each statement writes itself into one shared StringBuilder at a given
 * indent of four spaces per level. Compound statements raise the indent for their children, and
 * VBFunction wraps a body in a Sub or Function header and End line. VBClass writes the imports,
 * the class header, the Object fields and the functions at level 2. Nothing is written until
 * VBClass.GenCode, so a function can still take statements after it was added to a class.
 */
using System.Collections.Generic;
using System.Text;
using Jalnovik.EDS.ExcelAddIn.Core.Const;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// A VB statement that writes itself at an indent.
    /// </summary>
    public abstract class VBStatement
    {
        public abstract void GenCode(StringBuilder code, int indent);

        protected static void AppendLine(StringBuilder code, int indent, string text)
        {
            // Level 2 gives eight spaces.
            code.Append(' ', indent * 4).AppendLine(text);
        }
    }

    /// <summary>
    /// A statement of fixed text.
    /// </summary>
    public class VBStatementConst : VBStatement
    {
        private readonly string _text;

        public VBStatementConst(string text)
        {
            _text = text;
        }

        public override void GenCode(StringBuilder code, int indent)
        {
            AppendLine(code, indent, _text);
        }
    }

    /// <summary>
    /// Comment lines.
    /// </summary>
    public class VBStatementAnnotation : VBStatement
    {
        private readonly string _text;

        public VBStatementAnnotation(string text)
        {
            _text = text;
        }

        public override void GenCode(StringBuilder code, int indent)
        {
            // Splits on '\n' only, so CRLF text keeps '\r' at line ends; empty text still gives
            // one comment line.
            foreach (string line in _text.Split('\n'))
            {
                AppendLine(code, indent, "' " + line);
            }
        }
    }

    /// <summary>
    /// Statements under an optional header line, indented one step below it.
    /// </summary>
    public class VBCompoundStatement : VBStatement
    {
        private readonly string _header;

        public VBCompoundStatement(string header = null)
        {
            _header = header;
        }

        public List<VBStatement> Statements { get; } = new List<VBStatement>();

        public void AddStatement(VBStatement statement)
        {
            Statements.Add(statement);
        }

        /// <summary>
        /// The header is written at the given indent and children one level deeper. With no header,
        /// as in VBFunction.Body, children stay at the given indent.
        /// </summary>
        public override void GenCode(StringBuilder code, int indent)
        {
            if (_header != null)
            {
                AppendLine(code, indent++, _header);
            }

            foreach (VBStatement statement in Statements)
            {
                statement.GenCode(code, indent);
            }
        }
    }

    /// <summary>
    /// A Sub or Function.
    /// </summary>
    public class VBFunction : VBStatement
    {
        public VBFunction(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsPublic { get; set; }

        public bool IsOverride { get; set; }

        public bool IsSub { get; set; }

        public string ReturnType { get; set; }

        public VBStatementAnnotation Annotation { get; set; }

        public VBCompoundStatement Body { get; } = new VBCompoundStatement();

        public void AddStatement(VBStatement statement)
        {
            Body.AddStatement(statement);
        }

        public VBStatement GenCallStatement()
        {
            // Writes only the name and empty parentheses; no arguments are ever passed.
            return new VBStatementConst(Name + "()");
        }

        public override void GenCode(StringBuilder code, int indent)
        {
            string kind = IsSub ? "Sub" : "Function";
            Annotation?.GenCode(code, indent);
            // A public override Sub Foo at level 2 gives "Public Overrides Sub Foo()" on eight
            // spaces. Its body goes on twelve, and "End Sub" goes back on eight.
            AppendLine(code, indent, $"{(IsPublic ? "Public" : "Private")} {(IsOverride ? "Overrides " : "")}{kind} {Name}(){(IsSub ? "" : " As " + ReturnType)}");
            Body.GenCode(code, indent + 1);
            AppendLine(code, indent, "End " + kind);
        }
    }

    /// <summary>
    /// A VB class with its imports, fields and functions.
    /// </summary>
    public class VBClass
    {
        private readonly List<string> _usings = new List<string>();

        private readonly List<VBFunction> _functions = new List<VBFunction>();

        public string Namespace { get; set; }

        public string Name { get; set; }

        public bool IsPublic { get; set; }

        public bool IsBlock { get; set; }

        public string BaseClass { get; set; }

        public List<string> Variables { get; } = new List<string>();

        public void AddUsing(string name)
        {
            _usings.Add(name);
        }

        public void AddFucntion(VBFunction function)
        {
            _functions.Add(function);
        }

        /// <summary>
        /// Functions are written in the order added, each after a blank line; the fields come
        /// before all of them.
        /// </summary>
        public string GenCode()
        {
            StringBuilder code = new StringBuilder();
            _usings.ForEach(o => code.AppendLine("Imports " + o));
            code.AppendLine().AppendLine("Namespace " + Namespace);
            code.AppendLine($"    {(IsPublic ? "Public" : "Friend")} Class {Name}");
            code.AppendLine("        Inherits " + BaseClass).AppendLine();
            Variables.ForEach(o => code.AppendLine($"        Public {o} As Object"));
            foreach (VBFunction function in _functions)
            {
                code.AppendLine();
                function.GenCode(code, 2);
            }

            return code.AppendLine("    End Class").AppendLine("End Namespace").ToString();
        }
    }

    public static class VBCodeGenMisc
    {
        /// <summary>
        /// The text as a VB string literal, quotes doubled.
        /// </summary>
        public static string StringLiteral(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// The Bom variable of a SelectPart Sub.
    /// </summary>
    public class VBBomItem
    {
        public string Name { get; } = "Bom";

        /// <summary>
        /// Writes the ComputePartNumber line into stmts, or into func when stmts is null; a rule is passed on as a second argument.
        /// </summary>
        public void GenComputePartNumberCodeSnap(VBFunction func, string rule, VBCompoundStatement stmts)
        {
            string ruleArgument = string.IsNullOrEmpty(rule) ? string.Empty : ", " + VBCodeGenMisc.StringLiteral(rule);
            (stmts ?? func.Body).AddStatement(new VBStatementConst($"{Name}.PartNumber = ComputePartNumber({Name}{ruleArgument})"));
        }

        /// <summary>
        /// The value is decorated as STRING, so plain text is quoted, and V:x becomes x.
        /// </summary>
        public VBStatement GenPropAssignment(string key, string value)
        {
            return new VBStatementConst($"{Name}.Props({VBCodeGenMisc.StringLiteral(key)}) = {new ValueDecorator().DecorateBomValue(value, PropDataType.STRING)}");
        }
    }
}
