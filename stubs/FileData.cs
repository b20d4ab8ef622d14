// Stand-in for the EPD file-data component (Velririx.EDS.EPD.File.Data): it caches the Excel workbook, here loaded from a workbook file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Velririx.EDS.EPD.File.Data
{
    /// <summary>
    /// The workbook's number, database properties, range configurations and range rows.
    /// </summary>
    public class FileData
    {
        public static FileData Instance { get; private set; } = new FileData();

        public string PCNo { get; set; }

        public List<string> DbPropertyList { get; set; } = new List<string>();

        public Dictionary<string, EpdRangeInfoDto> RangeConfigInfoCollections { get; } = new Dictionary<string, EpdRangeInfoDto>();

        /// <summary>
        /// Range name to sheet row to column header to text.
        /// </summary>
        public Dictionary<string, SortedDictionary<int, Dictionary<string, string>>> RangeRows { get; } = new Dictionary<string, SortedDictionary<int, Dictionary<string, string>>>();

        /// <summary>
        /// Loads a workbook file into Instance.
        /// </summary>
        public static void Load(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new FileNotFoundException($"Workbook file not found: {path}");
            }

            WorkbookFile workbook;
            try
            {
                workbook = JsonSerializer.Deserialize<WorkbookFile>(System.IO.File.ReadAllText(path)) ?? new WorkbookFile();
            }
            catch (JsonException e)
            {
                throw new InvalidDataException($"Workbook file {path} is not valid: {e.Message}");
            }

            FileData data = new FileData { PCNo = workbook.PCNo, DbPropertyList = workbook.DbPropertyList ?? new List<string>() };
            foreach (RangeFile range in workbook.Ranges ?? new List<RangeFile>())
            {
                data.RangeConfigInfoCollections[range.Name] = new EpdRangeInfoDto { RangeFullInfo = range };
                data.RangeRows[range.Name] = new SortedDictionary<int, Dictionary<string, string>>(range.Rows ?? new Dictionary<int, Dictionary<string, string>>());
            }

            Instance = data;
        }

        private class WorkbookFile
        {
            public string PCNo { get; set; }

            public List<string> DbPropertyList { get; set; }

            public List<RangeFile> Ranges { get; set; }
        }

        private class RangeFile : EpdRangeFullInfoDto
        {
            public Dictionary<int, Dictionary<string, string>> Rows { get; set; }
        }
    }
}
