/*
 * Fills an Excel template with rows from one table of dsSource and saves it under a name built
 * from three order keys. The constructor reads the keys, company and template name from a
 * parameter dictionary. GetReport, GetWeavingReport and GetSAMPLEReport each open the template
 * through exAgent, create a sheet, set the print date and page number, and pass one table to
 * FillInOrderPos. FillInOrderPos writes every row into cells named with a row suffix. The three
 * entry points differ only in their source table and output file name; for company HLT,
 * HideNullRow runs before the workbook is saved and closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using WPFReportControl;
using WPFExcelReport;
using WebDataDIServBL;

using ReflectionStudio.Core.Events;

using System.Data.OracleClient;


namespace WPFExcelReport
{
#region Sample Plan Report
    partial class AB55DIReport : BaseReport
    {
        public OracleConnection OracleDB;
        public OracleCommand orlReadCommand = new OracleCommand();

        public IntexReptServBLClient proxy;

        private Dictionary<string,object> dicParamater;
        public DataSet dsResult;
        public DataSet setUI = new DataSet();

        string ABPAUFKRS;
        string ABPAUFLFD;
        string ABPAUFPOS;
        string DocType;
        string strCompany;
        string strExcelFile;

        /// <summary>
        /// Scratch pair shared by every cell write in this class; each write sets both before
        /// calling SetCellValue, so after a call they hold only the last cell written.
        /// </summary>
        private string CellName = "";
        private string CellValue = "";

    #region New Function

        public AB55DIReport():base() {
        }
        /// <summary>
        /// Six keys must be present in the dictionary: ABPAUFKRS, ABPAUFLFD, ABPAUFPOS, DocType,
        /// Company and ExcelFile. A missing key throws from the indexer, and a null value throws on
        /// ToString. Every value is trimmed, so the padded keys are concatenated into file and
        /// sheet names without spaces.
        /// </summary>
        public AB55DIReport(Dictionary<string,object> dicParamater)
        : base(dicParamater) {

            ABPAUFKRS = dicParamater["ABPAUFKRS"].ToString().Trim();
            ABPAUFLFD = dicParamater["ABPAUFLFD"].ToString().Trim();
            ABPAUFPOS = dicParamater["ABPAUFPOS"].ToString().Trim();

            DocType = dicParamater["DocType"].ToString().Trim();
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
        
        }



        /// <summary>
        /// Writes one template row per DataRow, in table order, by pairing a fixed cell-name prefix
        /// with a two-character row suffix. The template must therefore provide names such as
        /// ORDERNO plus the suffix for as many rows as the table holds.
        /// </summary>
        private void FillInOrderPos(DataTable dtSource)
        {
            try
            {
                string ORDERNO = "ORDERNO";       //各色纱订单號
                string FACTORY = "FACTORY";       //廠區
                string ARTICLE = "ARTICLE";      // 物料號碼
                string WARPQTY = "WARPQTY";       // 需求經紗長米
                string YARN = "YARN";       //經紗品號 
                string COLOR = "COLOR";       //細部配色   
                string REQQTY = "REQQTY";      //需求量BOM公斤            
                string ALLOCATE = "ALLOCATE";    //已分配         
                string WARPORDER = "WARPORDER";   //整經訂單     
                string REMAIN = "REMAIN";      //未經配       
                string ABPSTARTDAT = "ABPSTARTDAT"; //上線日期       
                string sYarn = "";    //配纱comment          
                string SPPART = "SPPART";    //SPPART        

                // The counter is 1-based, so the first row builds its suffix from "001". For row
                // 3, "003" is passed to Right.
                int iRow = 0;
                string strRow = "00";

                foreach (DataRow drABPOS in dtSource.Rows)
                {
                    iRow ++;
                    strRow = Right("00" + iRow.ToString(), 2);

                    // Yarn code and its DES text share one cell, split by a line break, so the
                    // cell shows the code above its description.
                    sYarn = drABPOS["YARN"].ToString().Trim() + Environment.NewLine + drABPOS["DES"].ToString().Trim();

                   
                    // Several cell prefixes differ from their source columns: ORDERNO takes
                    // WEAVINGORDER, FACTORY takes LSNAME1, REQQTY takes REQUIREMENT, ALLOCATE
                    // takes ALLOCATION and WARPORDER takes WARPINGORDER.
                    CellName = ORDERNO+strRow;
                    CellValue = drABPOS["WEAVINGORDER"].ToString();
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = FACTORY+strRow;            
                    CellValue = drABPOS["LSNAME1"].ToString().Trim();       
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = ARTICLE+strRow;     
                    CellValue = drABPOS["ARTICLE"].ToString().Trim();        
                    exAgent.SetCellValue(CellName, CellValue, true);

                    // Quantity and date columns are written untrimmed with their default ToString
                    // form. Text columns such as ARTICLE and COLOR are trimmed.
                    CellName = WARPQTY+strRow;      
                    CellValue = drABPOS["WARPQTY"].ToString();  
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = YARN+strRow;            
                    CellValue = sYarn; 
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = COLOR+strRow;            
                    CellValue = drABPOS["COLOR"].ToString().Trim();
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = REQQTY+strRow;            
                    CellValue = drABPOS["REQUIREMENT"].ToString();               
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = ALLOCATE+strRow;          
                    CellValue = drABPOS["ALLOCATION"].ToString();           
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = WARPORDER+strRow;            
                    CellValue = drABPOS["WARPINGORDER"].ToString().Trim();               
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = REMAIN+strRow;            
                    CellValue = drABPOS["REMAIN"].ToString(); 
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = ABPSTARTDAT+strRow;         
                    CellValue = drABPOS["ABPSTARTDAT"].ToString();   
                    exAgent.SetCellValue(CellName, CellValue, true);

                    CellName = SPPART+strRow;               
                    CellValue = drABPOS["SPPART"].ToString();       
                    exAgent.SetCellValue(CellName, CellValue, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its stack trace and not rethrown. Rows written
                // before the failure stay in the sheet, the remaining rows are skipped, and the
                // caller still saves the file.
                Tracer.Error(ex.StackTrace, ex);
            }
                 
        }

       /// <summary>
       /// Builds the report from table ABPOS. Only fileType "EXCEL" does any work; any other value
       /// skips straight to the save step.
       /// </summary>
       public void GetReport(string fileType)
        {
            var DSWABPOS = (from dwABPOS in dsSource.Tables["ABPOS"].AsEnumerable()
                       select dwABPOS);

            string sTmp = "";
            string strFileName = "";
            string Sheetnew = "";
            string TitleName = "Weaving";
            string ExcelFile = "";

            switch (fileType)
            {
                case "EXCEL":

                    ExcelFile = @"C:\obvezo.w\Report\"+strExcelFile;

                    ExcelFile = strExcelFile;
                    // The template is opened from strExcelFile as given. Company and template name
                    // are then copied onto exAgent before the new sheet is created.
                    exAgent.Open(ExcelFile);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;

                    // The output path joins the three keys with no separator, while the sheet name
                    // below joins them with underscores. For keys "A", "1" and "2", the file is
                    // A12.xls and the sheet is A_1_2.
                    strFileName = @"C:\obvezo.w\Report\" + ABPAUFKRS + ABPAUFLFD + ABPAUFPOS + @".xls";

                    Sheetnew = ABPAUFKRS + "_" + ABPAUFLFD + "_" + ABPAUFPOS;

                    exAgent.CreateNewSheet(strFileName, TitleName, Sheetnew, "", "");
                    //PrintDateValue
                    CellName = "PrintDate";
                    // ToShortDateString uses the current culture, so the printed date format
                    // follows the machine's regional settings.
                    sTmp = DateTime.Today.ToShortDateString();
                    exAgent.SetCellValue(CellName, sTmp, true);
                    //PageNum
                    CellName = "PageNum";
                    // The page number is always written as 1; nothing here counts pages.
                    sTmp = "1";
                    exAgent.SetCellValue(CellName, sTmp, true);

                    //MAIN DATA
                    FillInOrderPos(dsSource.Tables["ABPOS"]);
                    break;
 

            }

            if (exAgent != null)
            {
                // Only the exact, case-sensitive company string "HLT" triggers HideNullRow; all
                // other companies save the sheet as filled.
                if (strCompany == "HLT")
                {
                    HideNullRow();
                }
                else
                {
                }


                // Save and then Close run whenever exAgent is non-null, including after a
                // non-"EXCEL" fileType or a swallowed fill error.
                exAgent.Save("");
                exAgent.Close();
            }

        
        }
    #endregion

        /// <summary>
        /// Same sequence as GetReport, but the rows come from table SAMPLEORDER and the output file
        /// name carries its own suffix after the concatenated keys.
        /// </summary>
        public void GetWeavingReport(string fileType)
        {
            string sTmp = "";

            string strFileName = "";
            string Sheetnew = "";
            string TitleName = "Weaving";
            string ExcelFile = "";

            switch (fileType)
            {
                case "EXCEL":

                    ExcelFile = @"C:\obvezo.w\Report\" + strExcelFile;

                    ExcelFile = strExcelFile;
                    exAgent.Open(ExcelFile);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;

                    // The suffix keeps this report's file apart from GetReport's file for the same
                    // order keys, since both write to the same folder.
                    strFileName = @"C:\obvezo.w\Report\" + ABPAUFKRS + ABPAUFLFD + ABPAUFPOS + @"相关织造配纬单.xls";

                    Sheetnew = ABPAUFKRS + "_" + ABPAUFLFD + "_" + ABPAUFPOS;

                    exAgent.CreateNewSheet(strFileName, TitleName, Sheetnew, "", "");
                    //PrintDateValue
                    CellName = "PrintDate";
                    sTmp = DateTime.Today.ToShortDateString();
                    exAgent.SetCellValue(CellName, sTmp, true);
                    //PageNum
                    CellName = "PageNum";
                    sTmp = "1";
                    exAgent.SetCellValue(CellName, sTmp, true);

                    //MAIN DATA
                    FillInOrderPos(dsSource.Tables["SAMPLEORDER"]);
                    break;


            }

            if (exAgent != null)
            {
                if (strCompany == "HLT")
                {
                    HideNullRow();
                }
                else
                {
                }


                exAgent.Save("");
                exAgent.Close();
            }


        }


        /// <summary>
        /// Same sequence as GetReport, but the rows come from table TECHSAMPLE and the output file
        /// name uses a third suffix.
        /// </summary>
        public void GetSAMPLEReport(string fileType)
        {
            string sTmp = "";

            string strFileName = "";
            string Sheetnew = "";
            string TitleName = "Weaving";
            string ExcelFile = "";

            switch (fileType)
            {
                case "EXCEL":

                    ExcelFile = @"C:\obvezo.w\Report\" + strExcelFile;

                    ExcelFile = strExcelFile;
                    // The sheet title stays "Weaving" here as well; only the source table and the
                    // file suffix set this report apart.
                    exAgent.Open(ExcelFile);
                    exAgent.Company = strCompany;
                    exAgent.strExcelFile = strExcelFile;

                    strFileName = @"C:\obvezo.w\Report\" + ABPAUFKRS + ABPAUFLFD + ABPAUFPOS + @"织造试纬单.xls";

                    Sheetnew = ABPAUFKRS + "_" + ABPAUFLFD + "_" + ABPAUFPOS;

                    exAgent.CreateNewSheet(strFileName, TitleName, Sheetnew, "", "");
                    //PrintDateValue
                    CellName = "PrintDate";
                    sTmp = DateTime.Today.ToShortDateString();
                    exAgent.SetCellValue(CellName, sTmp, true);
                    //PageNum
                    CellName = "PageNum";
                    sTmp = "1";
                    exAgent.SetCellValue(CellName, sTmp, true);

                    //MAIN DATA
                    FillInOrderPos(dsSource.Tables["TECHSAMPLE"]);
                    break;


            }

            if (exAgent != null)
            {
                if (strCompany == "HLT")
                {
                    HideNullRow();
                }
                else
                {
                }


                exAgent.Save("");
                exAgent.Close();
            }


        }

    }
    #endregion

}
