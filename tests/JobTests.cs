/*
 * Checks the document's jobs against the orders seeded by Orders: the order list with its
 * supplier, a selected order's weft yarns and comment, and the Excel reports built from a selected
 * order or from typed keys. The report tests build a DataSet through AB55DIData and give it to
 * AB55DIReport as dsSource, with an ExcelAgent taken from Orders.Data. They then reopen the saved
 * .xls through Orders.Report and read its cells by the template's defined names. Both dsSource and
 * exAgent are set before GetReport, GetWeavingReport or GetSAMPLEReport runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using NPOI.SS.UserModel;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>The document's jobs, with AB55DIData and AB55DIReport joined as AB55DI's handlers join them.</summary>
    public class JobTests
    {
        private readonly AB55DIData m_Data;

        /// <summary>
        /// xUnit builds a new instance for each test, so Load is called each time but seeds only
        /// once.
        /// </summary>
        public JobTests()
        {
            Orders.Load();
            m_Data = Orders.Data();
        }

        // The order query of butGetData_Click, as it stands there.
        private DataTable ListOrders()
        {
            OracleCommand orlReadCommand = new OracleConnection().CreateCommand();
            // Only W orders not marked J pass, which leaves W1 000042 and 000043. For 000042, WEI
            // = 250000/100 = 2500. QUANTITY sums 4*1500000/1000 + 2*2000000/1000 = 10000 over its
            // two warp orders. QTY = TRUNC(2500/125*1000) = 20000. TRIM on both sides lets the
            // seeded variant "01 " match WASTKE's "01".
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
                            " GROUP BY A.ABPAUFKRS ,A.ABPAUFLFD,A.ABPAUFPOS,A.ABPART,A.ABPVAR," +
                            " A.ABPFARBE,A.ABPSOLLMENGE1,A.ABPSTARTDAT,A.ABPENDDAT,D.WAKEAFAKTR ";
            DataTable dtABPOS = m_Data.Connect2Proxy(orlReadCommand).Tables[0];
            dtABPOS.TableName = "ABPOS";
            DataSet setUI = new DataSet();
            // LSNAME1 comes back as ''. The first test expects this loop to leave the supplier's
            // name in each row. The setUI that GetABFOLGE returns is not kept.
            foreach (DataRow dw in dtABPOS.Rows)
                setUI = m_Data.GetABFOLGE(setUI, dw);
            return dtABPOS;
        }

        private DataRow Order(string lfd)
        {
            // Single throws unless exactly one listed order has that number, so only 000042 and
            // 000043 can be asked for.
            return ListOrders().Select("ABPAUFLFD = '" + lfd + "'").Single();
        }

        [Fact]
        public void ListsOpenWeavingOrdersWithTheirSupplier()
        {
            // W1 000043 has no ABFOLGE row, so its supplier stays empty. Sorting makes the check
            // independent of row order.
            var orders = ListOrders().Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r["ABPAUFKRS"], r["ABPAUFLFD"], r["WEI"], r["QUANTITY"], r["QTY"], r["LSNAME1"]))
                .OrderBy(r => r);
            Assert.Equal(new[] { "W1|000042|2500|10000|20000|华丰织造厂", "W1|000043|1000|4000|8000|" }, orders);
        }

        [Fact]
        public void SelectedOrderShowsWeftYarnsAndComment()
        {
            DataRow dwABPOS = Order("000042");
            DataSet setUI = new DataSet();
            // Selecting the order twice replaces its yarns rather than adding them again.
            setUI = m_Data.GetGAAUF(setUI, dwABPOS);
            setUI = m_Data.GetGAAUF(setUI, dwABPOS);

            // DES joins GSAGARNNR, the decoded GSGARNBEZ and GSHANDLNR. GAKG3 is the stored value
            // divided by 100. The expected GAKG7 fits GAKG5 − GAKG6: 9000/100 − 1000/100 = 80.
            var yarns = setUI.Tables["GAAUF"].Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r["GAART"], r["DES"], r["GSCBEZ"], r["GAKG1"], r["GAKG3"], r["GAKG7"]))
                .OrderBy(r => r);
            // GAKG1 is scaled by QUANTITY / QTY = 10000 / 20000; the yarn without a colour row stays.
            Assert.Equal(new[] { "Y100|A1涤纶75D|红色|40|50|80", "Y200|A2锦纶40D||20|10|25" }, yarns);
            // The seed stores position 2 before position 1, so this order shows that TXTIPOS, not
            // insertion order, sorts the lines.
            Assert.Equal("加急" + Environment.NewLine + "先织红色", m_Data.GetCommentsFromTXTIND("ABP", "W1" + "000042" + "001"));
        }

        [Fact]
        public void PrintWritesTheSelectedOrdersReport()
        {
            // The report's agent is taken from a data object built with the parameters; m_Data is
            // built without them.
            DataSet dsExport = m_Data.BuildAB55DIData(new DataSet(), Order("000042"));
            var dicParamater = Orders.Parameters("HLT", "W1", "000042", "001");
            AB55DIReport exReport = new AB55DIReport(dicParamater);
            exReport.dsSource = dsExport;
            exReport.exAgent = Orders.Data(dicParamater).exAgent;
            exReport.GetReport("EXCEL");

            // The report is saved as krs+lfd+pos.xls, with a sheet named krs_lfd_pos.
            ISheet sheet = Orders.Report("W1000042001.xls", "W1_000042_001");
            Assert.Equal(DateTime.Today.ToShortDateString(), Orders.Cell(sheet, "PrintDate").StringCellValue);
            Assert.Equal("1", Orders.Cell(sheet, "PageNum").StringCellValue);
            var rows = new[] { "01", "02" }.Select(nn => string.Join("|",
                new[] { "ORDERNO", "FACTORY", "ARTICLE", "WARPQTY", "YARN", "COLOR", "REQQTY", "ALLOCATE", "REMAIN", "ABPSTARTDAT", "SPPART" }
                    .Select(name => Orders.Cell(sheet, name + nn).StringCellValue))).OrderBy(r => r);
            // REQQTY is the yarn's requirement scaled by WARPQTY / QTY = 10000 / 20000.
            Assert.Equal(new[]
            {
                "W1-42-1|华丰织造厂|F100-WHT-01|10000|Y100/01/RED" + Environment.NewLine + "涤纶75D|红色|40|50|80|20261201|SP-9;",
                "W1-42-1|华丰织造厂|F100-WHT-01|10000|Y200/02/BLK" + Environment.NewLine + "锦纶40D||20|10|25|20261201|",
            }, rows);
            // The warp orders of W1 000042 are joined with ';'. The empty item comes from a
            // separator at one end, and sorting makes the check independent of their order.
            Assert.Equal(new[] { "", "V1-42-1", "V1-43-1" }, Orders.Cell(sheet, "WARPORDER01").StringCellValue.Split(';').OrderBy(o => o));
            // HLT hides the data rows left empty.
            Assert.False(Orders.Cell(sheet, "ORDERNO02").Row.ZeroHeight);
            // Only rows 01 and 02 got an ORDERNO, so HideNullRow hid row 03.
            Assert.True(Orders.Cell(sheet, "ORDERNO03").Row.ZeroHeight);
        }

        // btnQuery1_Click and btnQuery2_Click: the typed keys padded, then the report named after them.
        private ISheet TypedKeysReport(string auflfd, string aufpos, bool sample, string company = "XYZ")
        {
            // Built like the handlers' one-row table, with KRS fixed at V1, so the typed keys here
            // always name a warp order.
            DataTable dt = new DataTable("TableUI");
            dt.Columns.Add("KRS", typeof(String));
            dt.Columns.Add("LFD", typeof(String));
            dt.Columns.Add("POS", typeof(String));
            DataRow drNew = dt.NewRow();
            drNew["KRS"] = "V1";
            // Right pads from the left: "42" becomes "000042", "999" becomes "000999", and "1"
            // becomes "001". The padded keys are also used for the parameters and the file name.
            drNew["LFD"] = auflfd = m_Data.Right("000000" + auflfd, 6);
            drNew["POS"] = aufpos = m_Data.Right("000" + aufpos, 3);

            // With sample set, the technical-sample data and report are used, and the file name
            // suffix changes to match; otherwise the sample-order data and the weaving report are
            // used.
            DataSet dsExport = sample ? m_Data.BuildTECHSAMPLEData(new DataSet(), drNew) : m_Data.BuildSAMPLEORDERData(new DataSet(), drNew);
            var dicParamater = Orders.Parameters(company, "V1", auflfd, aufpos);
            AB55DIReport exReport = new AB55DIReport(dicParamater);
            exReport.dsSource = dsExport;
            exReport.exAgent = Orders.Data(dicParamater).exAgent;
            if (sample)
                exReport.GetSAMPLEReport("EXCEL");
            else
                exReport.GetWeavingReport("EXCEL");
            return Orders.Report("V1" + auflfd + aufpos + (sample ? "织造试纬单.xls" : "相关织造配纬单.xls"), "V1_" + auflfd + "_" + aufpos);
        }

        private static string Row(ISheet sheet, string nn)
        {
            // Reads one data row's named cells, nn being 01, 02 and so on, joined by | in this
            // order.
            return string.Join("|", new[] { "ORDERNO", "FACTORY", "WARPQTY", "YARN", "COLOR", "REQQTY", "WARPORDER", "SPPART" }
                .Select(name => Orders.Cell(sheet, name + nn).StringCellValue));
        }

        [Fact]
        public void ProductionOrderReportFromTypedKeys()
        {
            // The default company XYZ is used, so no row is hidden.
            ISheet sheet = TypedKeysReport("42", "1", false);
            // One row per yarn of the weaving order that warp order V1-42-1 belongs to; REQQTY is the
            // requirement scaled by this warp order's WARPQTY / QTY = 6000 / 20000.
            Assert.Equal(new[]
            {
                "W1-42-1|华丰织造厂|6000|Y100/01/RED" + Environment.NewLine + "涤纶75D|红色|24|V1-42-1|SP-9;",
                "W1-42-1|华丰织造厂|6000|Y200/02/BLK" + Environment.NewLine + "锦纶40D||12|V1-42-1|",
            }, new[] { Row(sheet, "01"), Row(sheet, "02") }.OrderBy(r => r));
            // Companies other than HLT keep the empty rows.
            Assert.False(Orders.Cell(sheet, "ORDERNO03").Row.ZeroHeight);
        }

        [Fact]
        public void SampleOrderReportFromTypedKeys()
        {
            // Warp order V1-43-1 serves two weaving orders; WARPQTY is each one's QTY.
            ISheet sheet = TypedKeysReport("43", "1", true);
            // WARPQTY 20000 and 8000 are the QTY values of the two weaving orders. The yarn,
            // colour and requirement cells come out empty.
            Assert.Equal("W1-42-1|华丰织造厂|20000|" + Environment.NewLine + "|||V1-43-1|", Row(sheet, "01"));
            Assert.Equal("W1-43-1||8000|" + Environment.NewLine + "|||V1-43-1|", Row(sheet, "02"));
        }

        [Fact]
        public void UnknownOrderGivesAReportWithNoDataRows()
        {
            // The keys are padded to V1 000999 009, which no seeded order has, so no data row is
            // written.
            ISheet sheet = TypedKeysReport("999", "9", false, "HLT");
            Assert.Equal("", Orders.Cell(sheet, "ORDERNO01").StringCellValue);
            // With HLT, HideNullRow hides even the first row when no order was found.
            Assert.True(Orders.Cell(sheet, "ORDERNO01").Row.ZeroHeight);
        }

        [Fact]
        public void ReportNeedsEveryParameter()
        {
            var dicParamater = Orders.Parameters("HLT", "W1", "000042", "001");
            dicParamater.Remove("ExcelFile");
            // The constructor looks ExcelFile up by key, so leaving it out throws
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => new AB55DIReport(dicParamater));
        }
    }
}
