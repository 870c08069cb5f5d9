/*
 * Fills a fresh SQLite database with supplier and order rows, runs AB50MSUMData.BuildWBBST over it
 * through the report service client, and checks the per-supplier totals in the AB50OUTPUT table.
 * ReportTests reuses Query to feed the Excel report. The order rows are chosen so that each
 * counter has a known value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Text;
using Mono.Data.Sqlite;
using ReflectionStudio.Core.Database;
using WPFExcelReport;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class QueryTests
    {
        /// <summary>The supplier name as the database holds it: GB2312 bytes read as ISO-8859-1 text.</summary>
        private static string Stored(string name)
        {
            // The expected FACTORY values are the unconverted names, so the assertions check that
            // the query turns this stored text back into the name.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(name));
        }

        /// <summary>Makes a small database and queries 2026-11 the way the screen does (SetUp, btnQuery_Click).</summary>
        public static INTEXDataSet Query(string start = "20261101")
        {
            // A new file per call keeps runs from sharing rows; the client's constructor creates
            // the empty ABPOS and LIEFDAT tables in it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            IntexReptServBLClient proxy = new IntexReptServBLClient(file);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                foreach (object[] supplier in new[] { new object[] { "S001", Stored("染纱一厂") }, new object[] { "S002", Stored("华美染厂") } })
                {
                    Insert(connection, "INSERT INTO LIEFDAT VALUES (@p0, @p1)", supplier);
                }
                // Columns follow the ABPOS insert below; quantities are in hundredths, so S001's
                // 2000+1500+1200+500 = 5200 is asserted as SUBQTY 52. The last four rows each
                // differ from the counted ones (dates past the range, order type XX, ABPERLKZ N,
                // ABPAUFKRS E1), and S001's BATCHES of 4 shows that none of them is counted.
                object[][] orders =
                {
                    new object[] { "D1", "GP", "J", "P1", "S001", 2000, 1950, "20261110", "20261105" }, // early by 5
                    new object[] { "D1", "GP", "J", "P2", "S001", 1500, 1480, "20261110", "20261110" }, // on time
                    new object[] { "D1", "GP", "J", "P3", "S001", 1200, 1100, "20261101", "20261108" }, // late by 7
                    new object[] { "D1", "GP", "J", "P4", "S001", 500, 490, "20261101", "20261120" },   // under 10 kg
                    new object[] { "D2", "GP", "J", "P1", "S002", 800, 790, "20261101", "20261120" },   // under 10 kg, first
                    new object[] { "D2", "GP", "J", "P2", "S002", 3000, 2900, "20261115", "20261112" }, // early by 3
                    new object[] { "D3", "GP", "J", "P1", "S999", 1000, 1000, "20261110", "20261110" }, // no LIEFDAT row
                    new object[] { "D1", "GP", "J", "P5", "S001", 9000, 9000, "20261201", "20261201" }, // out of range
                    new object[] { "D1", "XX", "J", "P6", "S001", 9000, 9000, "20261110", "20261110" },
                    new object[] { "D1", "GP", "N", "P7", "S001", 9000, 9000, "20261110", "20261110" },
                    new object[] { "E1", "GP", "J", "P8", "S001", 9000, 9000, "20261110", "20261110" },
                };
                foreach (object[] order in orders)
                {
                    Insert(connection, "INSERT INTO ABPOS (ABPAUFKRS, ABPAUFART, ABPERLKZ, ABPPOSTYP, ABPLIEFNR, ABPSOLLMENGE5, " +
                        "ABPEAKG, ABPLIEFDAT, ABPERLDAT) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", order);
                }
            }

            AB50MSUMData data = new AB50MSUMData();
            data.OracleDB = new OracleConnection();
            // Connect2Proxy hands each query's SQL text to this client, so the query reads the
            // file filled above.
            data.proxy = proxy;
            DataTable tableUI = new DataTable("UIData");
            tableUI.Columns.Add("WBSRTDATE", typeof(string));
            tableUI.Columns.Add("WBENTDATE", typeof(string));
            DataRow dwUI = tableUI.NewRow();
            dwUI["WBSRTDATE"] = start;
            dwUI["WBENTDATE"] = "20261130";

            INTEXDataSet setUI = new INTEXDataSet();
            // Merging adds the result tables beside INTEXDataSet's own ABPOS; a result without
            // AB50OUTPUT leaves none here.
            setUI.Merge(data.BuildWBBST(dwUI));
            return setUI;
        }

        private static void Insert(SqliteConnection connection, string sql, object[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        private static DataRow Supplier(INTEXDataSet setUI, string code)
        {
            return setUI.Tables["AB50OUTPUT"].Select("LSLIEFNR = '" + code + "'")[0];
        }

        /// <summary>G10KGORDERS, LOTDORDERS, MAXLESSDAYS, OTDORDERS, GOTDORDERS, MAXDELAYDAYS.</summary>
        private static object[] Counters(DataRow row)
        {
            // The expected arrays hold int and elements are compared with Equals, so these columns
            // must be Int32: equal numbers stored as long or decimal would fail.
            return new[] { row["G10KGORDERS"], row["LOTDORDERS"], row["MAXLESSDAYS"], row["OTDORDERS"], row["GOTDORDERS"], row["MAXDELAYDAYS"] };
        }

        [Fact]
        public void QueryTotalsTheRangeOrdersPerSupplier()
        {
            INTEXDataSet setUI = Query();

            Assert.Equal(3, setUI.Tables["AB50OUTPUT"].Rows.Count);
            DataRow s1 = Supplier(setUI, "S001");
            Assert.Equal("染纱一厂", s1["FACTORY"]);
            Assert.Equal("2026", s1["SUMYEAR"]);
            Assert.Equal("11", s1["SUMMONTH"]);
            Assert.Equal(4, s1["BATCHES"]);
            // The last argument compares to six decimal places, so binary rounding in 50.2 does
            // not matter.
            Assert.Equal(52.0, (double)s1["SUBQTY"], 6);
            Assert.Equal(50.2, (double)s1["SUBYIELDQTY"], 6);
            // The early order was due five days after it was done, giving MAXLESSDAYS 5; the late
            // one, done seven days after due, gives MAXDELAYDAYS 7. P4 is done later still but is
            // not counted, so orders under 10 kg stay out of the timing counters.
            Assert.Equal(new object[] { 3, 1, 5, 1, 1, 7 }, Counters(s1));

            // A supplier first seen with an order under 10 kg keeps it.
            DataRow s2 = Supplier(setUI, "S002");
            Assert.Equal("华美染厂", s2["FACTORY"]);
            Assert.Equal(2, s2["BATCHES"]);
            Assert.Equal(38.0, (double)s2["SUBQTY"], 6);
            // D2 P1 is also done well after due, yet OTDORDERS, GOTDORDERS and MAXDELAYDAYS stay
            // 0, and only the 3000 order counts in G10KGORDERS.
            Assert.Equal(new object[] { 1, 1, 3, 0, 0, 0 }, Counters(s2));

            // An order whose supplier has no LIEFDAT row is totalled under an empty supplier.
            DataRow none = Supplier(setUI, "");
            Assert.Equal("", none["FACTORY"]);
            Assert.Equal(1, none["BATCHES"]);
            Assert.Equal(1, none["OTDORDERS"]);
        }

        [Fact]
        public void EmptyStartDateGivesAnEmptyResult()
        {
            INTEXDataSet setUI = Query(start: "");

            // With no start date the result has no AB50OUTPUT table, so the lookup gives null
            // rather than an empty table.
            Assert.Null(setUI.Tables["AB50OUTPUT"]);
        }
    }
}
