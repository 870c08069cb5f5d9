using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The data set that a document's screen holds its query results in.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            DataSetName = "INTEXDataSet";
            Tables.Add("ABPOS");
        }

        public DataTable ABPOS
        {
            get { return Tables["ABPOS"]; }
        }
    }
}
