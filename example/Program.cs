using System;
using System.IO;
using Jalnovik.EDS.ExcelAddIn.Business.CPrice;
using Velririx.EDS.EPD.File.Data;

// Does the host's part: loads the workbook, runs the CPrice editor's compile manager, prints the VB and Expand.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <workbook.json>");
    return 2;
}

try
{
    FileData.Load(args[0]);
}
catch (Exception e) when (e is IOException || e is InvalidDataException)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

CPriceDbDataSaver editor = new CPriceDbDataSaver();
Console.Write(editor.CompileManager.Compile());
Console.WriteLine("Expand: " + editor.CompileManager.Expand);
return 0;
