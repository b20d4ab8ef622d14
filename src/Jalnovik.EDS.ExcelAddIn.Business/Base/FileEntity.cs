using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// The range configurations of a workbook and the entities read from its ranges.
    /// </summary>
    public class FileEntity
    {
        public List<EpdRangeInfoDto> ConfigList { get; set; }

        /// <summary>
        /// The configurations with this find name, or null when none.
        /// </summary>
        public List<EpdRangeInfoDto> GetRangeConfigByFindName(string findName)
        {
            List<EpdRangeInfoDto> list = ConfigList.Where(o => o.RangeFullInfo.FindName == findName).ToList();
            return list.Count == 0 ? null : list;
        }

        /// <summary>
        /// The configurations with this find name, one list each, or null when none.
        /// </summary>
        public List<List<EpdRangeInfoDto>> GetRangeConfigListByFindName(string findName)
        {
            return GetRangeConfigByFindName(findName)?.Select(o => new List<EpdRangeInfoDto> { o }).ToList();
        }

        public List<T> GetEntityListFromCache<T>(List<EpdRangeInfoDto> list) where T : EntityBase, new()
        {
            return list?.SelectMany(ReadRange<T>).ToList();
        }

        /// <summary>
        /// The entities of these ranges whose rows lie inside rowRange.
        /// </summary>
        public static List<T> GetEntityListFromCache<T>(List<EpdRangeInfoDto> list, (int First, int Last) rowRange) where T : EntityBase, new()
        {
            return list?.SelectMany(ReadRange<T>).Where(o => o.RowRange.First >= rowRange.First && o.RowRange.Last <= rowRange.Last).ToList();
        }

        public static List<T> GetEntityListFromCache<T>(EpdRangeInfoDto config, (int First, int Last) rowRange) where T : EntityBase, new()
        {
            return GetEntityListFromCache<T>(new List<EpdRangeInfoDto> { config }, rowRange);
        }

        /// <summary>
        /// Throws when a row of the attached range is no row of a PartInfo range.
        /// </summary>
        public void CheckAttachRangeConfig(EpdRangeInfoDto attached, List<EpdRangeInfoDto> partInfoConfigs)
        {
            HashSet<int> partRows = (partInfoConfigs ?? new List<EpdRangeInfoDto>()).SelectMany(o => FileData.Instance.RangeRows[o.RangeFullInfo.Name].Keys).ToHashSet();
            foreach (int row in FileData.Instance.RangeRows[attached.RangeFullInfo.Name].Keys.Where(o => !partRows.Contains(o)))
            {
                throw new InvalidOperationException($"Range {attached.RangeFullInfo.Name}, row {row}: no PartInfo row holds it.");
            }
        }

        private static List<T> ReadRange<T>(EpdRangeInfoDto config) where T : EntityBase, new()
        {
            Type readerType = typeof(FileEntity).Assembly.GetTypes().FirstOrDefault(o => o.IsSubclassOf(typeof(DataReaderBase<T>))) ?? typeof(DataReaderBase<T>);
            return ((DataReaderBase<T>)Activator.CreateInstance(readerType, config)).GetDataListWithFullRange();
        }
    }
}
