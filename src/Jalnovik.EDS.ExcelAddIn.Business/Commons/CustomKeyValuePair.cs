namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    /// <summary>
    /// A key and its value.
    /// </summary>
    public class CustomKeyValuePair
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
