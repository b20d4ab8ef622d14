/*
 * Tests the CPrice readers and compiler against the sample workbook CP100.json. xUnit builds a new
 * class instance for each test, so each test reloads the workbook into the static
 * FileData.Instance. A test then edits rows of the live cache and reads or compiles the result.
 * Parallel runs are turned off because every test shares that one static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.CPrice;
using Jalnovik.EDS.ExcelAddIn.Business.CPrice.DataReader;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Velririx.EDS.EPD.File.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalnovik.EDS.ExcelAddIn.Business.Tests
{
    /// <summary>
    /// Each test starts from the sample workbook, changed by a few rows where a rule needs them.
    /// </summary>
    public class CPriceTests
    {
        public CPriceTests()
        {
            // Load replaces Instance with a new object, so row edits made by an earlier test do
            // not carry over.
            FileData.Load(Path.Combine(AppContext.BaseDirectory, "CP100.json"));
        }

        /// <summary>
        /// Returns the live cache for the range, so edits through it change what the readers see
        /// next.
        /// </summary>
        private static SortedDictionary<int, Dictionary<string, string>> Rows(string range) => FileData.Instance.RangeRows[range];

        /// <summary>
        /// The editor's VB, one trimmed line after another, joined by '|'.
        /// </summary>
        private static string CompileLines() => string.Join("|", new CPriceDbDataSaver().CompileManager.Compile().Split('\n').Select(o => o.Trim()));

        [Fact]
        public void EditorCompilesAndSetsExpandFromTitleId()
        {
            CPriceDbDataSaver editor = new CPriceDbDataSaver();
            Assert.Contains("Public Class CP100", editor.CompileManager.Compile());
            Assert.Equal(0, editor.CompileManager.Expand);
            FileData.Instance.RangeConfigInfoCollections.Remove("TitleId");
            // Compile runs ReadData again, so it sees that the TitleId configuration has been
            // removed, and Expand changes from 0 to 1.
            editor.CompileManager.Compile();
            Assert.Equal(1, editor.CompileManager.Expand);
            // Load throws before it assigns Instance, so a failed load leaves the current data in
            // place.
            Assert.Throws<FileNotFoundException>(() => FileData.Load("missing.json"));
        }

        [Fact]
        public void ReadSheetInfoFillsTheEntity()
        {
            // The added PartInfo row 25 must not join the table's parts. Only P01 is expected.
            Rows("PartInfo")[25] = new Dictionary<string, string> { ["ID"] = "P02" };
            CPriceEntity reader = new CPriceEntity();
            reader.ReadSheetInfo();
            CPriceSingleEntity entity = reader.CPrice;
            Assert.Equal(new[] { "Area", "Weight", "PartPropAssignDic(7)" }, entity.Formulas.Select(o => o.PropertyName));
            Assert.Equal(new[] { false, true, true }, entity.Formulas.Select(o => o.IsPropFormula));
            TableEntityBase table = Assert.Single(entity.TableEntitys);
            PartInfoBase part = Assert.Single(table.PartInfoList);
            Assert.Equal("P01", part.Data["ID"]);
            Assert.Equal("V:Mat", part.DataConfigableRang["Material"].Data["Material"]);
            Assert.Equal("N", entity.TitleId.Expand);
            Assert.Equal("BOX-1", Assert.Single(entity.PackagedPartEntitys).DrawingNo);
        }

        [Fact]
        public void ConditionRowsGoToTheEntityOrItsLastSubEntity()
        {
            // Untyped row 23 follows typed row 20, so it becomes a sub-entity. Condition row 24
            // then goes to that sub-entity rather than to the entity. Typed row 26 starts a second
            // entity.
            Rows("Table")[23] = new Dictionary<string, string> { ["ID"] = "S1" };
            Rows("Table")[24] = new Dictionary<string, string> { ["Condition"] = "L > 80", ["PN"] = "_C" };
            Rows("Table")[26] = new Dictionary<string, string> { ["TableType"] = "Other" };
            List<TableEntityBase> tables = new CPriceTableReader(FileData.Instance.RangeConfigInfoCollections["Table"]).GetDataListWithFullRange();
            Assert.Equal(new[] { (20, 24), (26, 26) }, tables.Select(o => o.RowRange));
            // These are the sample's own condition rows, which the entity keeps.
            Assert.Equal(new[] { "L > 50", "L <= 50" }, tables[0].Condition.Select(o => o.Condition));
            TableEntityBase sub = Assert.Single(tables[0].SubEntityList);
            Assert.Equal((23, 24), sub.RowRange);
            CustomKeyValuePair result = Assert.Single(Assert.Single(sub.Condition).Results);
            Assert.Equal(("PN", "_C"), (result.Key, result.Value));
            // Row 19 sorts before every entity row, so its condition has no entity to join and the
            // reader throws.
            Rows("Table")[19] = new Dictionary<string, string> { ["Condition"] = "L > 5" };
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => new CPriceTableReader(FileData.Instance.RangeConfigInfoCollections["Table"]).GetDataListWithFullRange());
            Assert.Contains("Table, row 19", error.Message);
        }

        [Fact]
        public void AttachedRangeRowWithoutPartInfoRowFails()
        {
            // The sample's PartInfo range has no row 21, so the attached Material row fails the
            // check while the sheet is read.
            Rows("Material")[21] = new Dictionary<string, string> { ["Material"] = "Steel" };
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => new CPriceEntity().ReadSheetInfo());
            Assert.Contains("Material, row 21", error.Message);
        }

        [Fact]
        public void PartDrawingReaderReadsItsRange()
        {
            DrawingInfoBase drawing = Assert.Single(new CPricePartDrawingReader(FileData.Instance.RangeConfigInfoCollections["PartDrawing"]).GetDataListWithFullRange());
            Assert.Equal((40, 40), drawing.RowRange);
            Assert.Equal("A3", drawing.Data["Sheet"]);
        }

        [Fact]
        public void CompileWritesEachPartOfTheRunItemClass()
        {
            string vb = CompileLines();
            Assert.Contains("Namespace AAA|Public Class CP100|Inherits CPriceRunItem||Public L As Object|Public Mat As Object|Public Area As Object|Public Rate As Object|Public Weight As Object|", vb);
            Assert.Contains("AllParaList(\"Weight\") = Weight|SelectPart_20()|End Sub", vb);
            Assert.Contains("Public Overrides Sub SetInputParameter()|L = GetInputValue(\"L\", 100)|End Sub", vb);
            Assert.Contains("Public Sub ComputeXYTable()|Rate = XYLookup(L, \"0,100\", \"1,1.5\")|End Sub", vb);
            Assert.Contains("Public Sub ComputeFormula()|Area = L * 2|Weight = Area * Rate|PartPropAssignDic(7) = Weight|End Sub", vb);
            // ComputeXYTable runs before ComputeFormula because Weight = Area * Rate reads Rate,
            // which the XY lookup sets.
            Assert.Contains("Public Overrides Sub ComputeInternalPara()|ComputeXYTable()|ComputeFormula()|End Sub", vb);
            Assert.Contains("Public Overrides Sub CheckLimitation()|CheckLimit(\"L\", L, 10, 1000)|End Sub", vb);
            // The table becomes SelectPart_20, named after its first row. Its conditions become
            // If/ElseIf branches, and the Else branch exits so the part is skipped when no
            // condition holds.
            Assert.Contains("' PartInfo rows 20-22: TableType=Std|Public Sub SelectPart_20()|If L > 50 Then|Bom.ReturnValues(\"PN\") = \"_A\"|ElseIf L <= 50 Then|Bom.ReturnValues(\"PN\") = \"_B\"|Else|Exit Sub|End If|"
                + "Bom.ID = \"P01\"|Bom.TempParams(\"Qty\") = 2|Bom.Props(\"TableType\") = \"Std\"|Bom.Props(\"PartNumber\") = \"P100_\"|Bom.PartNumber = ComputePartNumber(Bom)|"
                + "Bom.DrawingNos.Add(\"P100A\")|Bom.DrawingNos.Add(\"P100B\")|Bom.Props(\"Material\") = Mat|End Sub", vb);
            // Packaged part ID 1.1 gives the method name SelectParkPart_1_1.
            Assert.Contains("Public Overrides Sub ComputeFM()|SelectParkPart_1_1()|End Sub||Public Sub SelectParkPart_1_1()|If L > 50 Then|fmItem = new FMItem()", vb);
            Assert.Contains("Public Overrides Function GetOutputPropertyList() As Dictionary(Of String, Object)|Dim list As New Dictionary(Of String, Object)|list(\"Weight\") = Weight|Return list|End Function", vb);
        }

        [Fact]
        public void DeleteIdTableDeletesAndRemarkedEntityOrMissingTableIsLeftOut()
        {
            // A DeleteId table with condition row 26, which has no results, compiles to an If with
            // an empty branch, followed by IsDelete and the ID.
            Rows("Table")[25] = new Dictionary<string, string> { ["TableType"] = "DeleteId", ["ID"] = "P09" };
            Rows("Table")[26] = new Dictionary<string, string> { ["Condition"] = "L > 500" };
            // The table at row 27 has a Remark starting with //, and the test expects no
            // SelectPart_27 for it.
            Rows("Table")[27] = new Dictionary<string, string> { ["TableType"] = "Std", ["Remark"] = "// old" };
            string vb = CompileLines();
            Assert.Contains("Public Sub SelectPart_25()|If L > 500 Then|Else|Exit Sub|End If|Bom.IsDelete = True|Bom.ID = \"P09\"|End Sub", vb);
            Assert.DoesNotContain("SelectPart_27", vb);
            // With no Table configuration, no SelectPart_ method is written at all.
            FileData.Instance.RangeConfigInfoCollections.Remove("Table");
            Assert.DoesNotContain("SelectPart_", CompileLines());
        }

        [Fact]
        public void PackagedPartsCompileOneBranchPerConditionOrPlain()
        {
            // A second condition row adds an ElseIf branch. It lacks VolumeScale, so that value
            // compiles to an empty string.
            Rows("PackagedPart")[32] = new Dictionary<string, string> { ["Condition"] = "L <= 50", ["TotalRange"] = "11-20" };
            // Row 33 has no condition row, so SelectParkPart_2 fills its item without an If.
            Rows("PackagedPart")[33] = new Dictionary<string, string> { ["ID"] = "2", ["DrawingNo"] = "BOX-2" };
            string vb = CompileLines();
            Assert.Contains("SelectParkPart_1_1()|SelectParkPart_2()|End Sub", vb);
            Assert.Contains("fmItem.TotalRange = \"1-10\"|fmItem.VolumeScale = \"0.5\"", vb);
            Assert.Contains("ElseIf L <= 50 Then|fmItem = new FMItem()|fmItem.ID = \"1.1\"|fmItem.DrawingNo = \"BOX-1\"|fmItem.ChildPartNo = \"P01\"|fmItem.Description = \"Box\"|fmItem.TotalRange = \"11-20\"|fmItem.VolumeScale = \"\"", vb);
            Assert.Contains("Public Sub SelectParkPart_2()|fmItem = new FMItem()|fmItem.ID = \"2\"|fmItem.DrawingNo = \"BOX-2\"", vb);
        }

        [Fact]
        public void ValuesAreDecoratedByTheirType()
        {
            // In ParaTo, a plain number is written as is, and V:L is written as the bare parameter
            // L.
            Rows("PartInfo")[20]["ParaTo"] = "Qty>2,Len>V:L";
            // A STRING default is written quoted, with its inner quote doubled as VB expects.
            Rows("Input")[4] = new Dictionary<string, string> { ["Name"] = "Grade", ["DataType"] = "STRING", ["DefaultValue"] = "A\"1" };
            string vb = CompileLines();
            Assert.Contains("Bom.TempParams(\"Qty\") = 2|Bom.TempParams(\"Len\") = L", vb);
            Assert.Contains("Grade = GetInputValue(\"Grade\", \"A\"\"1\")", vb);
        }
    }
}
