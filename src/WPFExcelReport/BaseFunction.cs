using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of a report's data class: the database connection, the report service and the Excel agent.
    /// </summary>
    public class BaseFunction
    {
        public const string ABPOS = "ABPOS";

        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> dicParamater)
        {
            exAgent = new ExcelAgent();
        }

        public string Right(string text, int length)
        {
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }

        /// <summary>
        /// Fills the DBNull values of the table with the empty value of their column's type.
        /// </summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                object empty = column.DataType == typeof(string) ? string.Empty : Activator.CreateInstance(column.DataType);
                foreach (DataRow row in table.Rows)
                {
                    if (row.IsNull(column))
                    {
                        row[column] = empty;
                    }
                }
            }
        }

        /// <summary>
        /// Hands the command's SQL to the report service and returns the DataSet that it answers.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            return proxy.GetDataSet(command.CommandText);
        }
    }
}
