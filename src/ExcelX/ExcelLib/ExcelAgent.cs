using System.IO;
using Microsoft.Office.Interop.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelX.ExcelLib
{
    /// <summary>
    /// Fills a sheet copied from an Excel template (.xls, through NPOI) and saves, prints or shows the
    /// workbook. Rows and columns are 1-based as in Excel; a '\' in a path is the folder separator.
    /// </summary>
    public class ExcelAgent
    {
        /// <summary>The Excel application, hidden until a saved workbook is shown.</summary>
        public Application _app = new Application();
        public string Company;
        public string strExcelFile;

        private string templatePath;
        private HSSFWorkbook template;
        private string workbookPath;
        private HSSFWorkbook workbook;
        private ISheet sheet;

        public void Open(string path)
        {
            templatePath = LocalPath(path);
            using (FileStream stream = File.OpenRead(templatePath))
            {
                template = new HSSFWorkbook(stream);
            }
        }

        /// <summary>
        /// Opens fileName (relative to the template's folder; a new file starts as a copy of the template)
        /// and puts in it a copy of the template's sheet templateSheet as newSheet, replacing the sheet of
        /// that name if there is one. The cells read and written after this are newSheet's.
        /// </summary>
        public void CreateNewSheet(string fileName, string templateSheet, string newSheet)
        {
            workbookPath = Path.Combine(Path.GetDirectoryName(templatePath), LocalPath(fileName));
            Directory.CreateDirectory(Path.GetDirectoryName(workbookPath));
            using (FileStream stream = File.OpenRead(File.Exists(workbookPath) ? workbookPath : templatePath))
            {
                workbook = new HSSFWorkbook(stream);
            }
            int index = workbook.GetSheetIndex(newSheet);
            if (index >= 0)
            {
                workbook.RemoveSheetAt(index);
            }
            ((HSSFSheet)template.GetSheet(templateSheet)).CopyTo(workbook, newSheet, true, true);
            sheet = workbook.GetSheet(newSheet);
        }

        public object GetCellValue(int row, int column)
        {
            IRow line = sheet.GetRow(row - 1);
            return new DataFormatter().FormatCellValue(line == null ? null : line.GetCell(column - 1));
        }

        /// <summary>Writes value as Excel takes typed text: as a number where it reads as one, unless asText.</summary>
        public void SetCellValue(int row, int column, string value, bool asText)
        {
            IRow line = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            ICell cell = line.GetCell(column - 1) ?? line.CreateCell(column - 1);
            double number;
            if (!asText && double.TryParse(value, out number))
            {
                cell.SetCellValue(number);
            }
            else
            {
                cell.SetCellValue(value);
            }
        }

        public void Save()
        {
            using (FileStream stream = File.Create(workbookPath))
            {
                workbook.Write(stream);
            }
        }

        public void PrintOut()
        {
            _app.Workbooks.Open(workbookPath).PrintOut();
        }

        public void Show()
        {
            _app.Workbooks.Open(workbookPath);
            _app.Visible = true;
        }

        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
