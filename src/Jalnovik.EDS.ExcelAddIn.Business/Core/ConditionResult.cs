using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Commons;

namespace Jalnovik.EDS.ExcelAddIn.Core.Data
{
    /// <summary>
    /// A condition and the results that hold when it is true.
    /// </summary>
    public class ConditionResult
    {
        public string Condition { get; set; }

        public List<CustomKeyValuePair> Results { get; set; } = new List<CustomKeyValuePair>();
    }
}
