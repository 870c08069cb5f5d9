/*
 * Provides a WPF report page that totals ABPOS order rows per supplier over a chosen ABPERLDAT
 * range and writes those totals into an Excel template. The calls must run in order: SetUp takes
 * the Oracle connection and proxy from the parameter dictionary and fills default dates,
 * Window_Loaded creates the detached criteria row, and the query button writes yyyyMMdd bounds
 * onto that row. AB50MSUMData.BuildWBBST runs the query through the proxy and folds the rows into
 * one AB50OUTPUT totals row per supplier code. The page merges that result into the shared
 * INTEXDataSet resource that the grid binds to. The report buttons build an AB50MSUMReport on that
 * same dataset, which opens the template, names a file by year and a sheet by month, and fills one
 * template position per supplier code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.OracleClient;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core.Events;
using System.Diagnostics;
using ReflectionStudio.Core.Database;
using System.Windows.Data;
using Microsoft.Office.Interop.Excel ;
using ExcelX.ExcelLib;

namespace WPFExcelReport
{
    public partial class AB50MSUM : ReflectionStudio.Components.UserControls.DocumentBase
    {

        /// <summary>
        /// Read from the "OracleDB" entry of the SetUp dictionary and handed to both data objects,
        /// so SetUp must run before any query or report.
        /// </summary>
        public OracleConnection OracleDB;
   		public IntexReptServBLClient proxy;


        //首先定义接收从GUI中传过来的参数的Dictionary数据
        private Dictionary<string, object> dicParamater = new Dictionary<string, object>();

        /// <summary>
        /// Long-lived data object built with the parameterless constructor, the only one that
        /// creates the AB50OUTPUT table GetRawData fills; it also supplies the Right helper used
        /// for date padding.
        /// </summary>
        private AB50MSUMData m_Data;
        /// <summary>
        /// Rebuilt for each report through the dictionary constructor; here it only provides the
        /// exAgent that the report then shares.
        /// </summary>
        private AB50MSUMData m_DataX;
        public DataSet setResult;
        /// <summary>
        /// Detached row from tableUI that carries the WBSRTDATE and WBENTDATE bounds; it is never
        /// added to the table and stays null until Window_Loaded runs.
        /// </summary>
        private DataRow dwUI;
        private DataTable tableUI;
        private string LASTINVDATE;
        private DatePicker dateChooser;

        /// <summary>
        /// Looked up on every access, so all callers share the one INTEXDataSet resource; when the
        /// resource is missing the result is null and the callers' catch blocks trace the exception
        /// that follows.
        /// </summary>
        public INTEXDataSet setUI
        {
            get
            {
                return (INTEXDataSet)this.TryFindResource("iNTEXDataSet");
            }
        }

        AB50MSUMReport m_rpt;

        //定义总记录数变量
        int totalrecord = 0;
        //定义完成数变量
        int finishedcount = 0;
        int ThreadCount = 0;
        //定义OracleDB命令行变量
        public OracleCommand orlReadCommand = new OracleCommand();
        private DataSet setANINFOR = new DataSet();

        //定义输出文件类型中是否需要重新手动计算最新一个月的月结库存，TRUE 则强制重新计算，FALSE 则按昨日月库存计算
        private bool flagRegenerateLastMonthData;
        ExcelAgent m_exAgent;

        public AB50MSUM()
        {
            
            InitializeComponent();
            this.Name = "染纱统计";
            this.Title = "染纱统计";
        }

        /// <summary>
        /// The whole setup runs inside one try, so a missing "OracleDB" or "proxy" key or a value
        /// of the wrong type is only traced and leaves the later fields unset.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {
                //继承基础类中的SetUp方法
                base.SetUp(dicParamater);
                //调用InitializeComponent()方法
                this.InitializeComponent();
                //把参数赋给dicParamater，得到用户登录时派发的用户名和相关信息 
                this.dicParamater = dicParamater;

                // Both casts throw if the dictionary holds another type under these keys.
                this.OracleDB = (OracleConnection)dicParamater["OracleDB"];
                this.proxy = (IntexReptServBLClient)dicParamater["proxy"];
                //取得OracleDB中的命令行
                orlReadCommand = OracleDB.CreateCommand();
                //定义了一个查询参数OrdNum
                orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

                //实例化AB50MSUMData类
                m_Data = new AB50MSUMData();
                //把连接和proxy传给m_Data
                m_Data.OracleDB = this.OracleDB;
                // GetRawData builds its command from OracleDB and sends it through Connect2Proxy,
                // so both values must be set before a query.
                m_Data.proxy = this.proxy;

                //实例化内存table类
                tableUI = new DataTable("UIData");
                //定义tableUI表中的列：WBSRTDATE 及 WBENTDATE
                tableUI.Columns.Add("WBSRTDATE", typeof(string));
                // Only these two string columns exist; the text boxes below default the range to
                // the whole current month, with the end day from DaysInMonth, giving 30 for a
                // 30-day month and 29 for February in a leap year.
                tableUI.Columns.Add("WBENTDATE", typeof(string));

                //把当前的系统时间的四位年份赋值到txtBYEAR.Text中
                txtBYEAR.Text = System.DateTime.Now.Year.ToString();
                //把当前系统时间对应的月份赋值到txtBMONTH.Text中，月份为二位数
                txtBMONTH.Text = m_Data.Right("00" + System.DateTime.Now.Month.ToString(), 2);
                //把txtBDAY.Text设置为"01"，起始时间默认从当月的1号开始
                txtBDAY.Text = "01";
                //把系统时间的月份赋值给txtEMONTH.Text
                txtEMONTH.Text = m_Data.Right("00" + System.DateTime.Now.Month.ToString(), 2);
                //把系统时间的年份赋值给txtEYEAR.Text
                txtEYEAR.Text = System.DateTime.Now.Year.ToString();
                //把当月的最后一天赋值给txtEDAY.Text
                txtEDAY.Text = System.DateTime.DaysInMonth(System.DateTime.Now.Year, System.DateTime.Now.Month).ToString() ;

                // Queries start on the normal path; only btnRegenerateLastInv_Click raises this
                // flag, and only for one query.
                flagRegenerateLastMonthData = false;
            }
            catch (Exception e)
            {
                // Errors are only traced, and the page stays open with whatever was assigned
                // before the failure.
                ReflectionStudio.Core.Events.Tracer.Error(e.StackTrace, e);
            }
        }


        //在主界面中点击“查询”时执行的程序
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Needs Window_Loaded to have created dwUI first; otherwise the dwUI assignments throw
            // after setUI has already been cleared, and the exception is only traced.
            try
            {
                //把记录数设置为0，表示从0开始
                finishedcount = 0;

                //清空setUI
                setUI.Clear();
                // Clear followed by AcceptChanges empties the shared dataset and drops pending row
                // states, so rows from an earlier query don't mix into the merge below.
                setUI.AcceptChanges();

                //起始年份
                String fYear = txtBYEAR.Text.ToString();
                //起始月份
                String fMonth = m_Data.Right("00" + txtBMONTH.Text.ToString(), 2);
                //起始日
                String fDay = m_Data.Right("00" + txtBDAY.Text.ToString(), 2);

                //同上，赋值年、月、日给tYear、tMonth、tDay变量
                String tYear = txtEYEAR.Text.ToString();
                String tMonth = m_Data.Right("00" + txtEMONTH.Text.ToString(), 2);
                // Each part gets a "00" prefix and goes through Right with length 2, and composing
                // the dates below applies the same padding again to the already padded parts.
                String tDay = m_Data.Right("00" + txtEDAY.Text.ToString(), 2);

                //将年、月、日组合为yyyyMMdd，并赋值给起始变量(WBSRTDATE)和终止变量(WBENTDATE)
                String startDate = fYear + m_Data.Right("00" + fMonth, 2) + m_Data.Right("00" + fDay.ToString(),2 );
                // The year text is used as typed, with no padding or check, and GetRawData takes
                // the first six characters for year and month, so the start string must be at
                // least six characters long.
                String endDate = tYear + m_Data.Right("00" + tMonth, 2) + m_Data.Right("00" + tDay.ToString(),2 );

                //把查询条件赋值给dwUI
                dwUI["WBSRTDATE"] = startDate;
                // The SQL compares both bounds as strings, which keeps chronological order only
                // while both are full eight-digit yyyyMMdd values.
                dwUI["WBENTDATE"] = endDate;
 
                // Copied on every query so the data object sees this run's value.
                m_Data.flagRegenerateLastMonthData = flagRegenerateLastMonthData;

                using (LongOperation op = new LongOperation(this, "读取符合条件的记录"))
                {
                    //调用AB50MSUMData.BuildWBBST()方法，取得查询结果数据集
                    setResult = m_Data.BuildWBBST(dwUI);

                    // Merge adds the AB50ABPOS and AB50OUTPUT tables from BuildWBBST; after a
                    // failed query BuildWBBST returns an empty set and nothing is added.
                    setUI.Merge(setResult);
                    totalrecord = setUI.ABPOS.Rows.Count;
                    // The grid binds to the per-supplier totals, one row per supplier code, not to
                    // the raw order rows.
                    MasterDg.DataContext = setUI.Tables["AB50OUTPUT"];
                }


            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }

        }
     

        //加载完整个窗口后执行的动作
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //dwUI是DataRow类型，存放从UI中输入的查询条件
                dateChooser = (DatePicker)this.FindName("DateChooser");

                // Needs SetUp to have created tableUI; the row takes its column layout from it.
                dwUI = tableUI.NewRow();
                if (setUI != null)
                {
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }


        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataRowView drCurrent = null;
            try
            {
//访问控制的对象
                ItemsControl ic = sender as ItemsControl;

//获取指派给它ItemSource的业务数据集合的ICollectionView
                ICollectionView icvDefault = CollectionViewSource.GetDefaultView(ic.ItemsSource);

                //取得当前选择的行
                if (e.AddedItems.Count > 0)
                {
                    drCurrent = e.AddedItems[0] as DataRowView;
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The "JustExcel" mode reaches the report only through PrintType; WriteExcelReport
                // itself is always called with "EXCEL".
                String PrintType = "JustExcel";

                GenerateReport(PrintType);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        //打印Excel报表
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Unlike btnReport_Click this handler has no try/catch, so an exception from
            // GenerateReport is not traced here and leaves the handler.
            String PrintType = "DirectPrint";

            GenerateReport(PrintType);

        }
        //打印预览
        private void btnPrintPreview_Click(object sender, RoutedEventArgs e)
        {
               string PrintType = "OpenExcel";
               GenerateReport(PrintType);
        }

        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox stringname = sender as TextBox;
        }


        private void btnRegenerateLastInv_Click(object sender, RoutedEventArgs e)
        {
            // Raises the flag for one synchronous query and clears it afterwards; btnQuery_Click
            // reads neither argument and catches its own exceptions, so the reset line always
            // runs.
            flagRegenerateLastMonthData = true;
            btnQuery_Click(null, null);
            flagRegenerateLastMonthData = false;
        }

        public void GenerateReport(string PrintType)
        {            
            Process[] processes = Process.GetProcessesByName("EXCEL");

            using (LongOperation op = new LongOperation(this, "读取符合条件的记录"))
            {
                // Each report gets a new data object built from the parameter dictionary; its
                // exAgent is the Excel agent the report writes through, and the cast below hides
                // that Excel instance.
                m_DataX = new AB50MSUMData(dicParamater);
               
                ((_Application)m_DataX.exAgent._app).Visible = false;
                m_DataX.OracleDB = this.OracleDB;
                m_DataX.proxy = this.proxy;

                m_rpt = new AB50MSUMReport(dicParamater);
               
                //设定好m_rpt的dsSource（IntexDataSet）
                m_rpt.dsSource = setUI;
                m_rpt.PrintType = PrintType;
                // Needs dwUI, so Window_Loaded must have run; before any query WBSRTDATE is
                // DBNull, its ToString gives an empty string, and WriteExcelReport then falls back
                // to the current month.
                m_rpt.startDate = dwUI["WBSRTDATE"].ToString();
                // Must be set before WriteExcelReport, which opens the template through exAgent at
                // its start.
                m_rpt.exAgent = m_DataX.exAgent;
                
                // The report reads setUI as the last query left it, so running it before any query
                // fills no supplier positions.
                m_rpt.WriteExcelReport("EXCEL");
            }
        }

    

        private void SUMDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
  
    }

    //定义AB50MSUMData类
    public class AB50MSUMData : BaseFunction
    {
        private List<WGSummary> ListWGSummary;
        public int ThreadCount;
        //实例化一个内存表类DataTable对象
        private DataTable tbAB50OUTPUT;
        public bool flagRegenerateLastMonthData;

        //定义ArrayList()变量
        private ArrayList ListTris = new ArrayList();
        private string TrisInclude = "";

        //整个类的作用就是数据获取并返回对象到前台显示
        public AB50MSUMData()
        {
            // Only this constructor creates the output table, so GetRawData needs an instance
            // built this way; one made with the dictionary constructor has no table to clear.
            tbAB50OUTPUT = new DataTable("AB50OUTPUT");
            //定义内存表中的列名及类型

            tbAB50OUTPUT.Columns.Add("SUMYEAR", typeof(string));
            tbAB50OUTPUT.Columns.Add("SUMMONTH", typeof(string));
            tbAB50OUTPUT.Columns.Add("LSLIEFNR", typeof(string));
            tbAB50OUTPUT.Columns.Add("FACTORY", typeof(string));
            // Counter columns are int and quantity columns double; GetRawData sets each new
            // supplier row to zero before adding to them.
            tbAB50OUTPUT.Columns.Add("BATCHES", typeof(int));
            tbAB50OUTPUT.Columns.Add("SUBQTY", typeof(double));
            tbAB50OUTPUT.Columns.Add("SUBYIELDQTY", typeof(double));
            tbAB50OUTPUT.Columns.Add("G10KGORDERS", typeof(int));
            tbAB50OUTPUT.Columns.Add("OTDORDERS", typeof(int));
            tbAB50OUTPUT.Columns.Add("GOTDORDERS", typeof(int));
            tbAB50OUTPUT.Columns.Add("MAXDELAYDAYS", typeof(int));
            tbAB50OUTPUT.Columns.Add("LOTDORDERS", typeof(int));
            tbAB50OUTPUT.Columns.Add("MAXLESSDAYS", typeof(int));

        }
        /// <summary>
        /// Passes the dictionary to BaseFunction and creates no AB50OUTPUT table; GenerateReport
        /// uses this form only for its exAgent.
        /// </summary>
        public AB50MSUMData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }

        /// <summary>
        /// 取得UI界面查询的起始日期和截至日期中的染纱数据
        /// </summary>
        /// <param name="dwABPOS"></param>
        /// <returns></returns>
        public DataSet GetRawData(DataRow dwABPOS)
        {
            //setR3AB是通过proxy取回的原始数据
            //setINTEX是用来做程序内部传输数据的
            //setResult是用来输出的DataSet
            DataSet setResult = new DataSet();
            DataSet setR3AB = new DataSet();
            // setINTEX is later pointed at the same object as setR3AB rather than a copy.
            DataSet setINTEX = new DataSet();

            // Both bounds arrive as yyyyMMdd strings from btnQuery_Click; Trim removes surrounding
            // spaces before they go into the SQL.
            string r3startWBDATE = dwABPOS["WBSRTDATE"].ToString().Trim();
            string r3endWBDATE = dwABPOS["WBENTDATE"].ToString().Trim();

            // DISTINCT merges fully identical rows, so two equal order lines count as one batch,
            // and the LEFT JOIN gives rows without a LIEFDAT match a null supplier code and
            // factory, which then share a single totals row under the empty code.
            try
            {
                //定义orlCmd SQL命令行
                OracleCommand orlCmd = OracleDB.CreateCommand();
                //利用SQL语句将ABPOS和LIEFDAT表进行关联，条件：工单类型为GP且挂账标示为J
                orlCmd.CommandText = "SELECT DISTINCT LSLIEFNR,LSNAME1 AS FACTORY,ABPPOSTYP,ABPSOLLMENGE5,ABPEAKG, " +
                      "ABPLIEFDAT,ABPERLDAT " +
                      " FROM ABPOS P " +
                      "   LEFT JOIN LIEFDAT L ON " +
                      "   p.ABPLIEFNR=L.LSLIEFNR " +
                      " WHERE ABPAUFART='GP' AND ABPERLKZ='J' AND ABPAUFKRS LIKE 'D%' " +
                      " AND ABPERLDAT>='" + r3startWBDATE.Replace("'", "''") + "' AND ABPERLDAT<='" + r3endWBDATE.Replace("'", "''") + "' " +
                      " ORDER BY 1,2,3,4";

                //利用orlCmd中的信息配合proxy取得数据
                setR3AB = Connect2Proxy(orlCmd);

                //如果setR3AB中有内容的话执行以下动作
                if (setR3AB.Tables.Count > 0)
                {
                    int intLIEFDATYear, intLIEFDATMonth, intLIEFDATDay;
                    int intERLDATYear,  intERLDATMonth, intERLDATDay;
                    string tmpFACTORY="", tmpLSLIEFNR = "";
                    double tmpABPSOLLMENGE5=0;
  
                    DateTime dateLIEFDAT;
                    DateTime dateERLDAT;

                    //HasLIEFDAT：交期有值；HasERLDAT：入库日期有值；HasSupplierRow：供应商已存在统计行
                    bool HasLIEFDAT = false, HasERLDAT = false, HasSupplierRow = false ;

                    //定义了一个内存临时表对象tempTable
                    DataTable tempTable = null;
                    // Aliases the proxy result, so renaming the table and rewriting FACTORY below
                    // also change setR3AB, which is merged into the result at the end.
                    setINTEX = setR3AB;
                    tempTable = setINTEX.Tables[0];
                    // Renamed so the raw rows reach the caller's dataset as AB50ABPOS.
                    tempTable.TableName = "AB50ABPOS";

                    //调用BaseFunction中的SetDefault()方法
                    SetDefault(tempTable);

                    //查询结果初始化：清空前一次查询构成的内存表tbAB50OUTPUT
                    tbAB50OUTPUT.Clear();

                    tmpLSLIEFNR="";tmpFACTORY="";
                    HasLIEFDAT = false;
                    ListWGSummary = new List<WGSummary>();

                    // Every totals row is stamped with the start date's year and month, even when
                    // the range runs into later months; a start string shorter than six characters
                    // makes Substring throw.
                    string strYEAR = r3startWBDATE.Substring(0,4);
                    string strMONTH = r3startWBDATE.Substring(4,2);
                    foreach (DataRow dwRow in tempTable.Rows)
                    {
                        string strLIEFDAT = "", strERLDAT = "";

                        // A DBNull code from the left join becomes an empty string here.
                        tmpLSLIEFNR = dwRow["LSLIEFNR"].ToString();
                        strLIEFDAT = dwRow["ABPLIEFDAT"].ToString();

                        // The converted name is written back into the raw row as well, so the
                        // merged AB50ABPOS table shows the same text as FACTORY in the totals.
                        //源数据中的中文部分是按"ISO-8859-1"编码的，现在要把它转化为"gb2312"，转化后将其替换掉
                        byte[] gb2312Bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwRow["FACTORY"].ToString().Trim());
                        // The text is turned into bytes at one byte per character under
                        // ISO-8859-1, and those bytes are decoded again as GB2312, so multi-byte
                        // Chinese text that arrived as single Latin-1 characters is rebuilt;
                        // characters outside ISO-8859-1 are replaced during GetBytes.
                        string tempstr = System.Text.Encoding.GetEncoding("gb2312").GetString(gb2312Bytes);
                        dwRow["FACTORY"] = tempstr;

                        tmpFACTORY = tempstr;

                        DataRow dtTemp = null;
              
                        //按供应商统计
                        var entries = from dwTemp in tbAB50OUTPUT.AsEnumerable()
                                      where dwTemp["LSLIEFNR"].ToString() == tmpLSLIEFNR 
                                      select dwTemp;
                        // At most one row matches, because a supplier row is only added when this
                        // lookup found none; the loop keeps the last match, and HasSupplierRow
                        // records whether one existed.
                        HasSupplierRow = false;
                        foreach( DataRow entry in entries )
                        {
                            dtTemp=entry;
                            HasSupplierRow = true;
                        }            


                        if (!HasSupplierRow)
                        {
                            // The new row stays detached until the end of this iteration, so it
                            // must be added on every way out, including the continue for small
                            // orders, or the supplier's next row would start another zeroed row.
                            dtTemp = tbAB50OUTPUT.NewRow();
                            //初始化
                            dtTemp["BATCHES"] = 0;
                            dtTemp["SUBQTY"] = 0.00;
                            dtTemp["SUBYIELDQTY"] = 0.00;
                            dtTemp["G10KGORDERS"] = 0;
                            dtTemp["OTDORDERS"] = 0;
                            dtTemp["GOTDORDERS"] = 0;
                            dtTemp["MAXDELAYDAYS"] = 0;
                            dtTemp["LOTDORDERS"] = 0;
                            dtTemp["MAXLESSDAYS"] = 0;
  
                        }

                        // Reset for each row so a date parsed for one order cannot carry into the
                        // next.
                        HasLIEFDAT = false;
                        HasERLDAT = false;
                        //注意类型转换
                        intLIEFDATYear = 0;
                        intLIEFDATMonth = 0;
                        intLIEFDATDay = 0;

                        intERLDATYear = 0;
                        intERLDATMonth = 0;
                        intERLDATDay = 0;

                        // Placeholder values, only compared when both Has flags are true.
                        dateLIEFDAT = new DateTime(1, 1, 1);
                        dateERLDAT = new DateTime(1, 1, 1);

                        //判斷交期有值
                        if (strLIEFDAT.Length == 8)
                        {
                            // Only strings of exactly eight characters are parsed, and any other
                            // length leaves the date unset; non-digits make Convert throw
                            // FormatException, and a day such as 31 in a 30-day month makes the
                            // DateTime constructor throw, and either error fails the whole query.
                            intLIEFDATYear = System.Convert.ToInt16(strLIEFDAT.Substring(0, 4));
                            intLIEFDATMonth = System.Convert.ToInt16(strLIEFDAT.Substring(4, 2));
                            intLIEFDATDay = System.Convert.ToInt16(strLIEFDAT.Substring(6, 2));
                            dateLIEFDAT = new DateTime(intLIEFDATYear, intLIEFDATMonth, intLIEFDATDay);
                        
                            HasLIEFDAT = true;
                        }
                        strERLDAT = dwRow["ABPERLDAT"].ToString();
                        //實際入庫日期有值
                        if (strERLDAT.Length == 8)
                        {
                            intERLDATYear = System.Convert.ToInt16(strERLDAT.Substring(0, 4));
                            intERLDATMonth = System.Convert.ToInt16(strERLDAT.Substring(4, 2));
                            intERLDATDay = System.Convert.ToInt16(strERLDAT.Substring(6, 2));

                            dateERLDAT = new DateTime(intERLDATYear, intERLDATMonth, intERLDATDay);
                        
                            HasERLDAT = true;
                        }
                        tmpABPSOLLMENGE5 = (0.01) * System.Convert.ToDouble(dwRow["ABPSOLLMENGE5"].ToString());
                        dtTemp["SUMYEAR"] = strYEAR;
                        dtTemp["SUMMONTH"] = strMONTH;
                        dtTemp["LSLIEFNR"] = tmpLSLIEFNR;
                        // For an existing row the code and period stay the same, since the lookup
                        // matched on LSLIEFNR, while FACTORY takes the name from the latest row.
                        dtTemp["FACTORY"] = tmpFACTORY;
                        // Counters go through Convert.ToInt16, so a supplier count above 32767
                        // throws OverflowException. The query then fails: no totals are returned and
                        // the status reports the failure.
                        dtTemp["BATCHES"] = System.Convert.ToInt16(dtTemp["BATCHES"].ToString()) + 1;
                        // The quantity sums include every row, whatever its size or dates, and
                        // SUBYIELDQTY uses the same 0.01 scale on ABPEAKG.
                        dtTemp["SUBQTY"] = System.Convert.ToDouble(dtTemp["SUBQTY"].ToString()) + tmpABPSOLLMENGE5;
                        dtTemp["SUBYIELDQTY"] = System.Convert.ToDouble(dtTemp["SUBYIELDQTY"].ToString()) + (0.01) * System.Convert.ToDouble(dwRow["ABPEAKG"].ToString());

                    
                        //订单数量 >= 10(KG) 的订单数量
                        if (tmpABPSOLLMENGE5 >= 10)
                        {
                            // With the examples above, 12.5 is at least 10 and raises G10KGORDERS
                            // by one, while 9.99 takes the else branch.
                            dtTemp["G10KGORDERS"] = System.Convert.ToInt16(dtTemp["G10KGORDERS"].ToString()) + 1;
                        }
                        else
                        {
                            // Orders under 10 skip the delivery statistics, so they count in
                            // BATCHES and the sums but never as on-time, late or early; the row is
                            // added here because continue skips the add at the end of the loop.
                            if (!HasSupplierRow)
                            {
                                tbAB50OUTPUT.Rows.Add(dtTemp);
                            }
                            continue;
                        }
                        //若交期、入库日期都有值则汇总这个供方的 准时交货单数量/逾期交货单数量/提前交货单数量及天数
                        if (HasLIEFDAT && HasERLDAT)
                        {
                            //入库日期晚于交期为逾期，早于交期为提前
                            int ATAdate = (dateERLDAT - dateLIEFDAT).Days;
                            // ATAdate is ERLDAT minus LIEFDAT in whole days: a due date on the
                            // 10th and an arrival on the 13th give 3, a late order, and
                            // MAXDELAYDAYS keeps the largest such value. Orders of 10 or more with
                            // either date missing count in G10KGORDERS but in none of the three
                            // delivery counts.
                            if (ATAdate > 0)
                            {
                                dtTemp["GOTDORDERS"] = System.Convert.ToInt16(dtTemp["GOTDORDERS"].ToString())+1;
                                int maxDelayDays = System.Convert.ToInt16(dtTemp["MAXDELAYDAYS"].ToString());
                                if (ATAdate > maxDelayDays)
                                {
                                    dtTemp["MAXDELAYDAYS"] = ATAdate;
                                }
                            
                            }
                        
                            // Zero means the arrival fell on the due date.
                            if (ATAdate == 0)
                            {
                                dtTemp["OTDORDERS"] = System.Convert.ToInt16(dtTemp["OTDORDERS"].ToString()) + 1;
                            }
                        
                            if (ATAdate < 0)
                            {
                                // Early orders are stored as positive day counts: an arrival on
                                // the 8th for a due date on the 10th gives -2, which counts in
                                // LOTDORDERS and lifts MAXLESSDAYS to at least 2.
                                dtTemp["LOTDORDERS"] = System.Convert.ToInt16(dtTemp["LOTDORDERS"].ToString()) + 1;
                                int maxLessDays = System.Convert.ToInt16(dtTemp["MAXLESSDAYS"].ToString());
                                if (Math.Abs(ATAdate) > maxLessDays)
                                {
                                    dtTemp["MAXLESSDAYS"] = Math.Abs(ATAdate);
                                }
                            
                            }
                        
                        }

                        // Normal way a new supplier row joins the table, after its first order has
                        // been totalled.
                        if (!HasSupplierRow)
                        {
                           tbAB50OUTPUT.Rows.Add(dtTemp);
                        }

                    
                    }

                    // Accepts the FACTORY rewrites, so the raw rows merge in as Unchanged rather
                    // than Modified.
                    setR3AB.AcceptChanges();
                    setResult.Merge(setR3AB);
                    // The result holds AB50ABPOS and AB50OUTPUT; when the proxy returns no table
                    // both merges are skipped and an empty set is returned.
                    setResult.Merge(tbAB50OUTPUT);

                }
            }
            catch (Exception ex)
            {
                // Traced here and rethrown, so the catch in BuildWBBST decides what the caller
                // receives.
                Tracer.Error(ex.StackTrace, ex);
                throw;
            }


            return setResult;
        }

        /// <summary>
        /// 统计报表
        /// </summary>
        /// <param name="dwUI">Query Condition</param>
        /// <returns></returns>
        public DataSet BuildWBBST(DataRow dwUI)
        {
            DataSet resultDataSet = new DataSet();
            DataSet t_retunrDataset = new DataSet();

            try
            {
                // Status events frame the call: a start event, a completed event on success, and a
                // completed event carrying the failure message on error.
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.StartLoading);

                // Needs an instance made with the parameterless constructor, as the page's m_Data
                // is.
                t_retunrDataset = GetRawData(dwUI);

                resultDataSet.Merge(t_retunrDataset);

                EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.LoadingCompleted);


            }
            catch (Exception ex)
            {
                // Every failure ends here, and the caller gets the empty resultDataSet instead of
                // an exception.
                Tracer.Error(ABPOS + ex.StackTrace, ex);
                EventDispatcher.Instance.RaiseStatus("查询失败：" + ex.Message, StatusEventType.LoadingCompleted);
            }
           //返回这个结果
            return resultDataSet;
        }

    }


    /// <summary>
    /// Fills the Excel template with the AB50OUTPUT totals; dsSource, PrintType, startDate and
    /// exAgent must be set before WriteExcelReport, as GenerateReport does.
    /// </summary>
    public class AB50MSUMReport : BaseReport
    {
        //初始化全局变量
        //初始化Excel写入公司为HLT
        private string strCompany = "ZENVAREL";
		//初始化读取Excel文件为空
        private string strExcelFile = "";
        //初始化Excel中sheet表格信息
        private string sheetName = "";
        private string Standard = "AB50MSUM";
        //准备写入Excel的路径和文件名
        private string filePath = @"C:\intex.w\Report\ZENVAREL\ZENVARELProduction.xls";
        //查询的起始日期(yyyyMMdd)，目标文件和sheet按它的年月命名
        public string startDate = "";
        
        //无参构造方法
        public AB50MSUMReport ()
        {
           
        }
        //有参构造方法，方法参数名为dicparamater，属于Dictionary这个有key和value的类型
        public AB50MSUMReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            //取得dicParamater中的键“Company”对应的值
            strCompany = dicParamater["Company"].ToString().Trim();
            // Company and ExcelFile must both be in the dictionary or the constructor throws; the
            // ExcelFile value is then replaced by the fixed template path.
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            strExcelFile = @"ZENVAREL\ZENVARELProduction.xls";

            columns.Add("ARTICLE");
        }

        /// <summary>
        /// Reads a supplier code from position (xStart - 2, n) for each n from 3 through 14, twelve
        /// template positions in all, and writes that supplier's totals to positions 4, 6 and 8
        /// through 14 with the same n.
        /// </summary>
        public void FillInExcelData(ArrayList columns, DataSet setSoruce, int xStart = 2, int yStart = 1)
        {
            try
            {
                String supplierCode, strYear, strMonth;
                //"AB50OUTPUT"是前面定义的内存表tbAB50OUTPUT
                DataTable dtSUM = setSoruce.Tables["AB50OUTPUT"];
                
                //按模板中每一列的供方编码，把内存表中的统计数据写入Excel
                for (int lintCounter = 3; lintCounter < 15; lintCounter++)
                {
                    // With xStart 4 from WriteExcelReport the codes come from (2, n); a code with
                    // no totals row leaves its position untouched, and a supplier whose code is
                    // not in the template is written nowhere.
                    supplierCode = exAgent.GetCellValue(xStart - 2, lintCounter).ToString();
                    var entries = from dwTemp in dtSUM.AsEnumerable()
                                  where dwTemp["LSLIEFNR"].ToString() == supplierCode
                                  select dwTemp;
                    foreach (DataRow dwSuppler in entries)
                    {
                      //把年月赋值给Excel指定位置
                      strYear = dwSuppler["SUMYEAR"].ToString();
                      strMonth = dwSuppler["SUMMONTH"].ToString();
                      // The title is written on each match, so it is only set if at least one
                      // template code has a totals row; otherwise the template's text stays.
                      exAgent.SetCellValue(1, 2, (strYear + "年" + strMonth + "月"), false);

                      // Values are written in their string form, and SUBQTY and SUBYIELDQTY are
                      // the 0.01-scaled sums from GetRawData.
                      exAgent.SetCellValue(4, lintCounter, dwSuppler["SUBQTY"].ToString(), false);
                      exAgent.SetCellValue(6, lintCounter, dwSuppler["SUBYIELDQTY"].ToString(), false);
                      exAgent.SetCellValue(14, lintCounter, dwSuppler["BATCHES"].ToString(), false);
                      exAgent.SetCellValue(8, lintCounter, dwSuppler["G10KGORDERS"].ToString(), false);
                      exAgent.SetCellValue(9, lintCounter, dwSuppler["LOTDORDERS"].ToString(), false);
                      exAgent.SetCellValue(10, lintCounter, dwSuppler["MAXLESSDAYS"].ToString(), false);
                      exAgent.SetCellValue(11, lintCounter, dwSuppler["OTDORDERS"].ToString(), false);
                      exAgent.SetCellValue(12, lintCounter, dwSuppler["GOTDORDERS"].ToString(), false);
                      exAgent.SetCellValue(13, lintCounter, dwSuppler["MAXDELAYDAYS"].ToString(), false);
                      
                    }

                }

            }

            catch (Exception ex)
            {
                // Errors are only traced, so WriteExcelReport still passes a partly filled
                // workbook to the base class; a dsSource without an AB50OUTPUT table also ends
                // here.
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        public override void WriteExcelReport(string fileType)
        {
            //产生的目标文件
            string fileName = "";
            string TempWorksheetName = "";
            string origWorksheetName = "AB50OUTPUT";

            //Excel模版存储文件名
            strExcelFile = @"ZENVAREL\ZENVARELProduction.xls";
            // The template always comes from this fixed path, whatever ExcelFile held in the
            // dictionary.
            String strTmpPath = @"C:\intex.w\Report\" + strExcelFile;  //Report的读取路径及文件名

            // exAgent must already be assigned, as GenerateReport does before the call.
            exAgent.Open(strTmpPath);

            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;

            // The target file is named after the queried start year and the sheet after its
            // month, as SUMYEAR and SUMMONTH are. Before any query the current month is used.
            string yearMonth = startDate.Length >= 6 ? startDate.Substring(0, 6) : System.DateTime.Now.ToString("yyyyMM");
            string year = yearMonth.Substring(0, 4);
            // The file name depends only on the year and the sheet name only on the month, so
            // queries for different months of one year pass the same file name with different
            // sheet names.
            fileName = "Production\\染纱\\染纱月份统计"+ year + ".xls";

            // The sheet name is Right(yearMonth, 2) followed by 月份, taken from the same start date
            // that sets SUMMONTH.
            TempWorksheetName = Right(yearMonth, 2) + "月份";
            exAgent.CreateNewSheet(fileName, origWorksheetName, TempWorksheetName);

            // Runs after CreateNewSheet, and the fill reads its supplier codes from the sheet as
            // that call left it.
            FillInExcelData(columns, dsSource,4,1);

            // The base class carries out the output step; fileType is "EXCEL" from GenerateReport,
            // while the print mode was set in PrintType beforehand.
            base.WriteExcelReport(fileType);
        }
    }
}
