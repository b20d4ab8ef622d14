// Stand-in for the platform's range configuration (Jalnovik.EGI.PlatformService.Contract.Dto): only the members the add-in reads.
namespace Jalnovik.EGI.PlatformService.Contract.Dto
{
    /// <summary>
    /// The configuration of one workbook range.
    /// </summary>
    public class EpdRangeInfoDto
    {
        public EpdRangeFullInfoDto RangeFullInfo { get; set; } = new EpdRangeFullInfoDto();
    }

    /// <summary>
    /// The name, find name and association of a range.
    /// </summary>
    public class EpdRangeFullInfoDto
    {
        public string Name { get; set; }

        public string FindName { get; set; }

        public string AssociateRange { get; set; }

        public int IsFix { get; set; }
    }
}
