namespace WPFExcelReport
{
    /// <summary>
    /// A summary line of the dyed-yarn statistics; AB50MSUMData keeps a list of them per query.
    /// </summary>
    public class WGSummary
    {
    }
}
