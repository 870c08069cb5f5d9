using System.Collections;
using System.Collections.Generic;
using System.Data;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of a report: the source data, the Excel agent that fills the workbook, and what is done with
    /// the filled workbook (PrintType JustExcel, DirectPrint or OpenExcel).
    /// </summary>
    public class BaseReport
    {
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;
        public ArrayList columns = new ArrayList();

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        public string Right(string text, int length)
        {
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }

        /// <summary>
        /// Saves the filled workbook; DirectPrint prints it too, OpenExcel shows it in Excel.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            exAgent.Save();
            if (PrintType == "DirectPrint")
            {
                exAgent.PrintOut();
            }
            else if (PrintType == "OpenExcel")
            {
                exAgent.Show();
            }
        }
    }
}
