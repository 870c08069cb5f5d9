using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using ReflectionStudio.Core.Events;
using WPFExcelReport;

namespace ReportHost
{
    /// <summary>
    /// Does the part of the desktop shell that hosts the 染纱统计 document: builds the dictionary that SetUp
    /// reads, creates the document, sets it up and shows it in a window whose title shows the status.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() },
                { "proxy", new IntexReptServBLClient("intex.db") },
                { "Company", "ZENVAREL" },
                { "ExcelFile", @"ZENVAREL\ZENVARELProduction.xls" },
            };
            AB50MSUM document = new AB50MSUM();
            document.SetUp(dicParamater);

            Window window = new Window { Title = document.Title, Content = document, Width = 1000, Height = 600 };
            EventDispatcher.Instance.OnStatusChange += (sender, e) => window.Title = document.Title + " - " + e.Message;
            new Application().Run(window);
        }
    }
}
