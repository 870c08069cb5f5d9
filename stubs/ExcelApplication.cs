// Stand-in for Microsoft Excel (Microsoft.Office.Interop.Excel.Application), a host program that these
// machines lack. It keeps only what ExcelAgent calls: Workbooks.Open, Workbook.PrintOut and Visible.
// The printer is a device: PrintOut says what it would print and does no more.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Application : _Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
        }

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; private set; }
    }

    public class Workbooks : List<Workbook>
    {
        public Workbook Open(string Filename)
        {
            Workbook workbook = new Workbook(Path.GetFullPath(Filename));
            Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        public Workbook(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }

        public void PrintOut()
        {
            Console.WriteLine("PrintOut: " + FullName);
        }
    }
}
