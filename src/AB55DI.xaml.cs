/*
 * A WPF page that lists open weaving order positions and exports the chosen order to Excel
 * reports. SetUp takes the Oracle connection, the parameter DataSet and the service proxy from the
 * shared dictionary, and builds m_Data for all queries. butGetData_Click runs a query through
 * m_Data.Connect2Proxy, merges the result into setUI and makes setUI the page DataContext.
 * Selecting a grid row stores it in dwABPOS, fills the key text boxes, reloads the GAAUF data and
 * writes a remark into that row. Each export button writes the order key into dicParamater, builds
 * m_DataX from it for its exAgent, and passes a built DataSet to AB55DIReport; setUI is replaced
 * by several handlers, so its content depends on which ran last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using ReflectionStudio.Components.UserControls;
using WebDataDIServBL;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public partial class AB55DI : DocumentBase
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        /// <summary>
        /// The dictionary received in SetUp; the export handlers write the ABPAUFKRS, ABPAUFLFD and
        /// ABPAUFPOS keys into it before they construct m_DataX and the report from it.
        /// </summary>
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;
        /// <summary>
        /// Created once in SetUp and used for every query; m_DataX below is rebuilt on each export
        /// from the updated dictionary, and only its exAgent is used.
        /// </summary>
        private AB55DIData m_Data;
        private AB55DIData m_DataX;
        /// <summary>
        /// The initializer's command has no connection; SetUp and butGetData_Click replace it with
        /// one created from OracleDB.
        /// </summary>
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsParamaters;

        //定义专属变量
        public DataRow dwABPOS;
        #region 窗口初始化

        public AB55DI()
        {
            this.InitializeComponent();
            this.Name = "织造单";
        }

        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            // The flags go into the caller's dictionary before base.SetUp, so the base call and
            // later readers of the same dictionary see them.
            dicParamater["blBuildCellMastrix"] = true;
            dicParamater["DocType"] = "WEAVINGORDER";
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            dsParamaters = ((DataSet)dicParamater["dsParamaters"]);
            proxy = ((IntexReptServBLClient)dicParamater["proxy"]);

            orlReadCommand = OracleDB.CreateCommand();
            // The OrdNum parameter starts as an empty string; butGetData_Click replaces the whole
            // command, so its query does not carry this parameter.
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";
            m_Data = new AB55DIData();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
        }
        /// <summary>
        /// Shared data set for the page: it is replaced by GetGAAUF and GetABFOLGE results and by
        /// the resource lookup in the export handlers, and receives the merged query result.
        /// </summary>
        public DataSet setUI = new DataSet();

        private void InitDataBinding()
        {

        }
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                InitDataBinding();
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
        }

        #endregion

        #region 窗口切换

        private void MainDataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // A change that only removes a selection has no added row; returning here keeps
                // dwABPOS on the previous row.
                if (e.AddedItems.Count == 0)
                    return;

                DataRowView dataRowView = (DataRowView)e.AddedItems[0];

                dwABPOS = dataRowView.Row;
                txtABPAUFKRS.Text = dwABPOS["ABPAUFKRS"].ToString();
                txtABPAUFLFD.Text = dwABPOS["ABPAUFLFD"].ToString();
                txtABPAUFPOS.Text = dwABPOS["ABPAUFPOS"].ToString();
                // --重置採購單信息
                ReloadGAAUF(dwABPOS);

                //放數據
                String sKRSLFDPOS = dwABPOS["ABPAUFKRS"].ToString() + dwABPOS["ABPAUFLFD"].ToString() + dwABPOS["ABPAUFPOS"].ToString();
                // The remark is written into the bound row itself, so the grid shows it without a
                // separate reload.
                dwABPOS["REMARK"] = m_Data.GetCommentsFromTXTIND("ABP", sKRSLFDPOS);
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
        }

        /// <summary>
        /// 處理GAAUF
        /// </summary>
        /// <param name="dwABPOS"></param>
        private void ReloadGAAUF(DataRow dwABPOS)
        {
            // GetGAAUF receives the current setUI and returns the set to use; the list is rebound
            // because the returned object may differ from the old one.
            setUI = m_Data.GetGAAUF(setUI, dwABPOS);
            this.listGAAUF.DataContext = this.setUI;
        }
        private void ReloadABFOLGE(DataRow dwABPOS)
        {
            // The returned set replaces setUI but nothing is rebound here; butGetData_Click binds
            // setUI after its loop.
            setUI = m_Data.GetABFOLGE(setUI, dwABPOS);
        }
        private void btnQuery_Click(object sender, EventArgs e)
        {
            if (dwABPOS == null)
                return;
            //打印報表
            DataSet dsExport = new DataSet();
            // Report data is built from the selected row alone, not from the text boxes.
            dsExport = m_Data.BuildAB55DIData(dsExport, dwABPOS);

            dicParamater["ABPAUFKRS"] = dwABPOS["ABPAUFKRS"].ToString();
            dicParamater["ABPAUFLFD"] = dwABPOS["ABPAUFLFD"].ToString();
            dicParamater["ABPAUFPOS"] = dwABPOS["ABPAUFPOS"].ToString();
            // m_DataX has to be created after the key entries are set, since it is built from the
            // dictionary.
            m_DataX = new AB55DIData(dicParamater);
            m_DataX.OracleDB = OracleDB;
            m_DataX.proxy = proxy;

            AB55DIReport exReport = new AB55DIReport(dicParamater);
            exReport.dsSource = dsExport;
            exReport.exAgent = m_DataX.exAgent;
            exReport.GetReport("EXCEL");
        }
        /// <summary>
        /// 產品訂單
        /// </summary>
        private void btnQuery1_Click(object sender, RoutedEventArgs e)
        {
            string aufkrs = this.txtAUFKRS.Text.Trim();
            string auflfd = this.txtAUFLFD.Text.Trim();
            string aufpos = this.txtAUFPOS.Text.Trim();
            // Padding is skipped for an empty field, so an empty value stays empty instead of
            // becoming a string of zeros.
            if (auflfd.Trim().Length > 0)
            {
                auflfd = m_Data.Right("000000" + auflfd, 6);
            }
            if (aufpos.Trim().Length > 0)
            {
                aufpos = m_Data.Right("000" + aufpos, 3);
            }
            // The resource lookup returns null when no setUI resource exists, so a new set is
            // made; its tables are then cleared so no earlier query data remains.
            this.setUI = (DataSet)this.TryFindResource("setUI");
            if (this.setUI == null)
            {
                this.setUI = new DataSet();
            }
            this.setUI.Tables.Clear();
            this.setUI.AcceptChanges();

            // This table only gives drNew its three columns; the row is never added to it and just
            // carries the key values to BuildSAMPLEORDERData.
            DataTable dt = new DataTable("TableUI");
            dt.Columns.Add("KRS", typeof(System.String));
            dt.Columns.Add("LFD", typeof(System.String));
            dt.Columns.Add("POS", typeof(System.String));

            DataRow drNew = dt.NewRow();
            drNew["KRS"] = aufkrs;
            drNew["LFD"] = auflfd;
            drNew["POS"] = aufpos;

            DataSet dsExport = new DataSet();
            dsExport = m_Data.BuildSAMPLEORDERData(dsExport, drNew);

            // The page data is emptied; the export uses only dsExport.
            this.setUI.Clear();

            //打印報表
            
            dicParamater["ABPAUFKRS"] = aufkrs;
            dicParamater["ABPAUFLFD"] = auflfd;
            dicParamater["ABPAUFPOS"] = aufpos;
            m_DataX = new AB55DIData(dicParamater);
            m_DataX.OracleDB = OracleDB;
            m_DataX.proxy = proxy;

            AB55DIReport exReport = new AB55DIReport(dicParamater);
            exReport.dsSource = dsExport;
            exReport.exAgent = m_DataX.exAgent;
            // After the weaving report is written the key boxes are cleared, so the next export
            // needs a new key.
            exReport.GetWeavingReport("EXCEL");
            this.txtAUFKRS.Text="";
            this.txtAUFLFD.Text = "";
            this.txtAUFPOS.Text = "";
        }

        /// <summary>
        /// 样办单
        /// </summary>
        private void btnQuery2_Click(object sender, RoutedEventArgs e)
        {
            string aufkrs = this.txtAUFKRS.Text.Trim();
            string auflfd = this.txtAUFLFD.Text.Trim();
            string aufpos = this.txtAUFPOS.Text.Trim();
            if (auflfd.Trim().Length > 0)
            {
                auflfd = m_Data.Right("000000" + auflfd, 6);
            }
            if (aufpos.Trim().Length > 0)
            {
                aufpos = m_Data.Right("000" + aufpos, 3);
            }
            this.setUI = (DataSet)this.TryFindResource("setUI");
            if (this.setUI == null)
            {
                this.setUI = new DataSet();
            }
            this.setUI.Tables.Clear();
            this.setUI.AcceptChanges();

            DataTable dt = new DataTable("TableUI");
            dt.Columns.Add("KRS", typeof(System.String));
            dt.Columns.Add("LFD", typeof(System.String));
            dt.Columns.Add("POS", typeof(System.String));

            DataRow drNew = dt.NewRow();
            drNew["KRS"] = aufkrs;
            drNew["LFD"] = auflfd;
            drNew["POS"] = aufpos;

            DataSet dsExport = new DataSet();
            // Differs from btnQuery1_Click only in this builder and in calling GetSAMPLEReport.
            dsExport = m_Data.BuildTECHSAMPLEData(dsExport, drNew);

            this.setUI.Clear();

            //打印報表

            dicParamater["ABPAUFKRS"] = aufkrs;
            dicParamater["ABPAUFLFD"] = auflfd;
            dicParamater["ABPAUFPOS"] = aufpos;
            m_DataX = new AB55DIData(dicParamater);
            m_DataX.OracleDB = OracleDB;
            m_DataX.proxy = proxy;

            AB55DIReport exReport = new AB55DIReport(dicParamater);
            exReport.dsSource = dsExport;
            exReport.exAgent = m_DataX.exAgent;
            exReport.GetSAMPLEReport("EXCEL");
            this.txtAUFKRS.Text = "";
            this.txtAUFLFD.Text = "";
            this.txtAUFPOS.Text = "";
        }

        private void butGetData_Click(object sender, RoutedEventArgs e)
        {            
            // The query runs while the LongOperation is shown; it is disposed when the using block
            // ends, before the merge below.
            using (var longOperation = new ReflectionStudio.Core.Helpers.LongOperation(this, "数据查询中"))
            {
                            
                // The query keeps only positions whose ABPAUFKRS starts with 'W' and whose
                // ABPERLKZ is not 'J', joined to ABAUFM and WASTKE; QUANTITY sums ABASANZSTK times
                // ABASSTKLG divided by 1000 across the joined ABAUFM rows, WEI is ABPSOLLMENGE1
                // divided by 100, and QTY truncates WEI divided by WAKEAFAKTR times 1000.
                orlReadCommand = OracleDB.CreateCommand();
                //添加查询条件
                orlReadCommand.CommandText = "SELECT Distinct '' AS LSNAME1,A.ABPAUFKRS ,A.ABPAUFLFD,A.ABPAUFPOS,A.ABPART,A.ABPVAR, " +
                                " A.ABPFARBE,A.ABPSOLLMENGE1/100 AS WEI,SUM(C.ABASANZSTK*C.ABASSTKLG/1000) as QUANTITY, " +
                                " TRUNC(A.ABPSOLLMENGE1/100/D.WAKEAFAKTR*1000) AS QTY,A.ABPSTARTDAT,A.ABPENDDAT,'' AS REMARK  " +
                                " FROM ABPOS A,ABAUFM C,WASTKE D " +
                                " WHERE A.ABPMANDANT = D.WAKMANDANT AND A.ABPART = D.WAKART " +
                                " AND TRIM(A.ABPVAR) = TRIM(D.WAKVAR) AND A.ABPFARBE = D.WAKWCOL " +
                                " AND A.ABPMANDANT = C.ABAMANDANT AND A.ABPAUFKRS = C.ABAVKAUFKRS " +
                                " AND A.ABPAUFLFD = C.ABAVKAUFLFD AND A.ABPAUFPOS = C.ABAVKAUFPOS " +
                                " AND A.ABPAUFKRS LIKE 'W%' " +
                                " AND A.ABPERLKZ <>'J'  " +
                                " GROUP BY A.ABPAUFKRS ,A.ABPAUFLFD,A.ABPAUFPOS,A.ABPART,A.ABPVAR,"+
                                " A.ABPFARBE,A.ABPSOLLMENGE1,A.ABPSTARTDAT,A.ABPENDDAT,D.WAKEAFAKTR ";
                dsResult = m_Data.Connect2Proxy(orlReadCommand);

                // When the result has no table the renaming and the loop are skipped, but the
                // merge below still runs.
                if (dsResult.Tables.Count > 0)
                {

                    dsResult.Tables[0].TableName = "ABPOS";
                    foreach (DataRow dw in dsResult.Tables["ABPOS"].Rows)
                    {
                        // Each call replaces setUI with what GetABFOLGE returns, so setUI ends up
                        // holding the result of the last row's call.
                        ReloadABFOLGE(dw);
                    }
                }
            }
            // The query result is merged into that setUI, which then becomes the page's
            // DataContext so the grid binds to the ABPOS table.
            setUI.Merge(dsResult);
            base.DataContext = setUI;


        }
        #endregion
    }
}
