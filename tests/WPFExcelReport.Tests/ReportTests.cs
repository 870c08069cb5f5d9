/*
 * Each test gets its own temporary folder tree with a copy of the template, runs the Excel report
 * on QueryTests.Query's result with one PrintType, then reopens the saved workbook with NPOI to
 * check cells, sheets and the Excel application object. The constructor changes the process-wide
 * working folder and Dispose restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using ReflectionStudio.Core.Database;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// Excel报表, 打印 and 打印预览 as GenerateReport runs them, in a working folder that holds the template
    /// under C:\intex.w\Report\.
    /// </summary>
    public class ReportTests : IDisposable
    {
        private static readonly Dictionary<string, object> dicParamater = new Dictionary<string, object>
        {
            { "Company", "ZENVAREL" },
            { "ExcelFile", @"ZENVAREL\ZENVARELProduction.xls" },
        };

        /// <summary>
        /// Read before the constructor body moves the working folder, so it points at the
        /// template's source.
        /// </summary>
        private readonly string home = Environment.CurrentDirectory;
        private readonly string workbookPath;
        private readonly string sheetName = "11月份";

        public ReportTests()
        {
            string report = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "C:", "intex.w", "Report", "ZENVAREL");
            Directory.CreateDirectory(report);
            File.Copy(Path.Combine(home, "Report", "ZENVAREL", "ZENVARELProduction.xls"), Path.Combine(report, "ZENVARELProduction.xls"));
            workbookPath = Path.Combine(report, "Production", "染纱", "染纱月份统计2026.xls");
            // Four '..' steps climb out of the company folder, Report, intex.w and C:, making the
            // GUID folder the working folder.
            Environment.CurrentDirectory = Path.Combine(report, "..", "..", "..", "..");
        }

        public void Dispose()
        {
            // Otherwise the next test would take its home, and so its template copy, from the
            // temporary folder and fail.
            Environment.CurrentDirectory = home;
        }

        private static AB50MSUMData GenerateReport(string printType, INTEXDataSet setUI)
        {
            AB50MSUMData m_DataX = new AB50MSUMData(dicParamater);
            // Cleared first so that a later Visible of true can only come from Show.
            m_DataX.exAgent._app.Visible = false;
            AB50MSUMReport m_rpt = new AB50MSUMReport(dicParamater);
            m_rpt.dsSource = setUI;
            m_rpt.PrintType = printType;
            m_rpt.startDate = "20261101";
            // The report must share the data object's agent, since tests read the Excel
            // application from the returned m_DataX.
            m_rpt.exAgent = m_DataX.exAgent;
            m_rpt.WriteExcelReport("EXCEL");
            return m_DataX;
        }

        private HSSFWorkbook Workbook()
        {
            using (FileStream stream = File.OpenRead(workbookPath))
            {
                return new HSSFWorkbook(stream);
            }
        }

        private static string Cell(ISheet sheet, int row, int column)
        {
            // Rows and columns are 1-based; DataFormatter shows numbers as Excel does, so 52.0
            // reads "52". A missing row throws.
            return new DataFormatter().FormatCellValue(sheet.GetRow(row - 1).GetCell(column - 1));
        }

        [Fact]
        public void ExcelReportWritesTheQueriedMonthSheetOfItsYearsWorkbook()
        {
            AB50MSUMData data = GenerateReport("JustExcel", QueryTests.Query());

            HSSFWorkbook workbook = Workbook();
            ISheet month = workbook.GetSheet(sheetName);
            Assert.Equal("2026年11月", Cell(month, 1, 2));
            // S001 stands in column C, S002 in column D: rows 4, 6, 8 to 14.
            Assert.Equal(new[] { "52", "50.2", "3", "1", "5", "1", "1", "7", "4" },
                new[] { 4, 6, 8, 9, 10, 11, 12, 13, 14 }.Select(row => Cell(month, row, 3)));
            Assert.Equal(new[] { "38", "1", "1", "3", "0", "2" },
                new[] { 4, 8, 9, 10, 11, 14 }.Select(row => Cell(month, row, 4)));
            Assert.Equal("", Cell(month, 4, 5));
            ISheet template = workbook.GetSheet("AB50OUTPUT");
            // A new workbook starts as a copy of the template, so its sheet comes along; its blank
            // C4 shows the figures went only to the month sheet.
            Assert.Equal("", Cell(template, 4, 3));
            Assert.Equal("S001", Cell(template, 2, 3));
            Assert.False(data.exAgent._app.Visible);
            Assert.Empty(data.exAgent._app.Workbooks);
        }

        [Fact]
        public void PrintSavesAndPrintsTheWorkbook()
        {
            StringWriter console = new StringWriter();
            TextWriter stdout = Console.Out;
            // Console output is process-wide, so it is restored in finally.
            Console.SetOut(console);
            try
            {
                GenerateReport("DirectPrint", QueryTests.Query());
            }
            finally
            {
                Console.SetOut(stdout);
            }

            Assert.NotNull(Workbook().GetSheet(sheetName));
            // Workbook.PrintOut writes this line with the workbook's full path.
            Assert.Contains("PrintOut: " + Path.GetFullPath(workbookPath), console.ToString());
        }

        [Fact]
        public void PrintPreviewSavesTheWorkbookAndShowsItInExcel()
        {
            AB50MSUMData data = GenerateReport("OpenExcel", QueryTests.Query());

            Assert.NotNull(Workbook().GetSheet(sheetName));
            Assert.True(data.exAgent._app.Visible);
            Assert.Equal(Path.GetFullPath(workbookPath), data.exAgent._app.Workbooks.Single().FullName);
        }

        [Fact]
        public void SecondRunReplacesTheMonthSheetAndKeepsTheOthers()
        {
            INTEXDataSet setUI = QueryTests.Query();
            GenerateReport("JustExcel", setUI);
            HSSFWorkbook workbook = Workbook();
            // The extra sheet is saved into the file, so it survives only if the second run opens
            // this file rather than the template.
            workbook.CreateSheet("其他");
            using (FileStream stream = File.Create(workbookPath))
            {
                workbook.Write(stream);
            }
            setUI.Tables["AB50OUTPUT"].Select("LSLIEFNR = 'S001'")[0]["BATCHES"] = 9;

            GenerateReport("JustExcel", setUI);

            workbook = Workbook();
            // The template sheet, the extra one and one month sheet: the old month sheet was
            // replaced, not added to.
            Assert.Equal(3, workbook.NumberOfSheets);
            Assert.NotNull(workbook.GetSheet("AB50OUTPUT"));
            Assert.NotNull(workbook.GetSheet("其他"));
            // C14 is BATCHES, so "9" shows the month sheet was rewritten from the edited row.
            Assert.Equal("9", Cell(workbook.GetSheet(sheetName), 14, 3));
        }
    }
}
