/*
 * Seeds the database behind IntexReptServBLClient with the orders the tests share. It also gives
 * the tests their helpers: a data object and report parameters joined to the same client, and
 * readers for a saved report and its named cells. Load runs once per process: it points
 * REPORT_DRIVE at a fresh temp folder, truncates the ten tables and inserts rows through Rows,
 * which binds each value as a :NAME parameter. Text columns go in through Erp, so BaseFunction's
 * Latin-1 to GB2312 decode gives back the original text. Parallel test runs are switched off
 * because every test shares these tables, the environment variable and the folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using WebDataDIServBL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The orders the tests share, put into the stand-in database once: open weaving orders W1
    /// 000042 001 (two warp orders V1 000042/000043 001, two weft yarns, one without a colour row)
    /// and W1 000043 001 (warp order V1 000043 001 too), a finished order W1 000044 001 and an
    /// order K1 000045 001.
    /// </summary>
    public static class Orders
    {
        /// <summary>
        /// One client is used both for seeding and for every data object, so the tests read the
        /// same database they seeded.
        /// </summary>
        public static readonly IntexReptServBLClient Proxy = new IntexReptServBLClient();
        /// <summary>
        /// The template's defined names are what Cell looks up in a saved report.
        /// </summary>
        public static readonly string Template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AB55DI.xls");
        /// <summary>
        /// Saved reports land here. Load sets REPORT_DRIVE to this folder, and ExcelAgent.LocalPath
        /// maps a C:\ path under it where paths are not Windows paths.
        /// </summary>
        public static readonly string Drive = Path.Combine(Path.GetTempPath(), "AB55DI-tests");
        private static bool loaded;

        public static void Load()
        {
            // The static flag limits seeding to once per process, even though each test's
            // constructor calls Load.
            if (loaded)
                return;
            loaded = true;
            // REPORT_DRIVE is set before any report is saved, because LocalPath reads it on each
            // save. Deleting the folder keeps an earlier run's reports from being read back.
            Environment.SetEnvironmentVariable("REPORT_DRIVE", Drive);
            if (Directory.Exists(Drive))
                Directory.Delete(Drive, true);
            // The statement has no (+) marks or parameters, so ExecuteQuery runs it as written.
            Proxy.ExecuteQuery("TRUNCATE ABPOS, ABAUFM, WASTKE, ABFOLGE, LIEFDAT, GAAUF, GSDAT, GSCOLOR, ZUTEI, TXTIND", new Dictionary<string, object>());
            // Amounts are in hundredths: 250000 gives WEI 2500. The first row's variant "01 "
            // exercises the TRIM join. The order list skips W1 000044, which is finished (J), and
            // K1, which is not a W order. The V1 rows are the warp orders.
            Rows("ABPOS", "ABPAUFKRS,ABPAUFLFD,ABPAUFPOS,ABPAUFART,ABPART,ABPVAR,ABPFARBE,ABPSOLLMENGE1,ABPSTARTDAT,ABPERLKZ",
                new object[] { "W1", "000042", "001", "W", "F100", "01 ", "WHT", 250000m, "20261201", "N" },
                new object[] { "W1", "000043", "001", "W", "F100", "01", "WHT", 100000m, "20261202", "N" },
                new object[] { "W1", "000044", "001", "W", "F100", "01", "WHT", 100000m, "20261203", "J" },
                new object[] { "K1", "000045", "001", "W", "F100", "01", "WHT", 100000m, "20261204", "N" },
                new object[] { "V1", "000042", "001", "VW", "F100", "01", "WHT", 0m, "", "N" },
                new object[] { "V1", "000043", "001", "VW", "F100", "01", "WHT", 0m, "", "N" });
            // Each row ties a warp order (ABAAUF…) to a weaving order (ABAVKAUF…), and V1 000043
            // serves both W1 000042 and W1 000043. Piece length is in thousandths: 4 × 1500000 /
            // 1000 = 6000.
            Rows("ABAUFM", "ABAAUFKRS,ABAAUFLFD,ABAAUFPOS,ABAAPOS,ABAVKAUFKRS,ABAVKAUFLFD,ABAVKAUFPOS,ABASANZSTK,ABASSTKLG",
                new object[] { "V1", "000042", "001", "0002", "W1", "000042", "001", 4m, 1500000m },
                new object[] { "V1", "000043", "001", "0002", "W1", "000042", "001", 2m, 2000000m },
                new object[] { "V1", "000043", "001", "0002", "W1", "000043", "001", 2m, 2000000m },
                new object[] { "V1", "000044", "001", "0002", "W1", "000044", "001", 1m, 1000m },
                new object[] { "V1", "000044", "001", "0002", "K1", "000045", "001", 1m, 1000m });
            // The factor 125 turns WEI 2500 into QTY 2500/125*1000 = 20000.
            Rows("WASTKE", "WAKART,WAKVAR,WAKWCOL,WAKEAFAKTR", new object[] { "F100", "01", "WHT", 125m });
            // Only W1 000042 gets a supplier, L1, so W1 000043's LSNAME1 stays empty.
            Rows("ABFOLGE", "ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,ABFLIEFNR", new object[] { "W1", "000042", "001", "L1" });
            Rows("LIEFDAT", "LSLIEFNR,LSNAME1", new object[] { "L1", Erp("华丰织造厂") });
            Rows("GAAUF", "GAAUFKRS,GAAUFLFD,GAAUFPOS,GAART,GAVAR,GAFARBE,GASA,GADISPOKZ,GAKG1,GAKG3,GAKG5,GAKG6",
                new object[] { "W1", "000042", "001", "Y100", "01", "RED", "732", "B", 8000m, 5000m, 9000m, 1000m },
                new object[] { "W1", "000042", "001", "Y200", "02", "BLK", "733", "B", 4000m, 1000m, 3000m, 500m });
            Rows("GSDAT", "GSART,GSVAR,GSAGARNNR,GSGARNBEZ,GSHANDLNR",
                new object[] { "Y100", "01", "A1", Erp("涤纶"), "75D" },
                new object[] { "Y200", "02", "A2", Erp("锦纶"), "40D" });
            // Only Y100 has a colour row, so Y200's colour comes out empty.
            Rows("GSCOLOR", "GSCART,GSCVAR,GSCFARBE,GSCBEZ", new object[] { "Y100", "01", "RED", Erp("红色") });
            Rows("ZUTEI", "ZUAUFKRS,ZUAUFLFD,ZUAUFPOS,ZUART,ZUVAR,ZUFARBE,ZUSPPART", new object[] { "W1", "000042", "001", "Y100", "01", "RED", "SP-9" });
            // The rows are inserted in reverse position order, so the test checks ORDER BY
            // TXTIPOS.
            Rows("TXTIND", "TXTIPIND,TXTISIND,TXTIPOS,TXTITXT",
                new object[] { "ABP", "W1000042001", 2m, Erp("先织红色") },
                new object[] { "ABP", "W1000042001", 1m, Erp("加急") });
        }

        /// <summary>Text as the ERP stores it: GB2312 bytes read as Latin-1 characters.</summary>
        public static string Erp(string text)
        {
            // This reverses GetCommentsFromTXTIND's decode: each GB2312 byte becomes one Latin-1
            // character, which that method turns back into the same bytes.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        private static void Rows(string table, string columns, params object[][] rows)
        {
            string[] names = columns.Split(',');
            // The placeholders are the column names with a colon, while the dictionary keys leave
            // it out, as Connect2Proxy's do. Each row array must hold at least as many values as
            // there are columns, in the same order.
            string sql = "INSERT INTO " + table + " (" + columns + ") VALUES (" + string.Join(",", names.Select(n => ":" + n)) + ")";
            foreach (object[] row in rows)
                Proxy.ExecuteQuery(sql, names.Select((n, i) => new { n, v = row[i] }).ToDictionary(p => p.n, p => p.v));
        }

        /// <summary>A data object joined to the connection and the service, as SetUp joins m_Data.</summary>
        public static AB55DIData Data(Dictionary<string, object> dicParamater = null)
        {
            // Without parameters the plain constructor is used. BaseFunction builds its commands
            // from OracleDB but runs them through proxy.
            AB55DIData data = dicParamater == null ? new AB55DIData() : new AB55DIData(dicParamater);
            data.OracleDB = new OracleConnection();
            data.proxy = Proxy;
            return data;
        }

        /// <summary>The parameters a report handler hands on: SetUp's and the order keys.</summary>
        public static Dictionary<string, object> Parameters(string company, string krs, string lfd, string pos)
        {
            // blBuildCellMastrix and DocType are fixed here. The three ABP keys pick the order the
            // report is built for and named after.
            return new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() }, { "dsParamaters", new DataSet() }, { "proxy", Proxy },
                { "Company", company }, { "ExcelFile", Template }, { "blBuildCellMastrix", true }, { "DocType", "WEAVINGORDER" },
                { "ABPAUFKRS", krs }, { "ABPAUFLFD", lfd }, { "ABPAUFPOS", pos },
            };
        }

        /// <summary>A saved report, opened at its sheet.</summary>
        public static ISheet Report(string file, string sheet)
        {
            // A report saved under C:\obvezo.w\Report\ is read back from Drive/obvezo.w/Report.
            using (var stream = File.OpenRead(Path.Combine(Drive, "obvezo.w", "Report", file)))
                return new HSSFWorkbook(stream).GetSheet(sheet);
        }

        /// <summary>The report's cell that the template's defined name points to.</summary>
        public static ICell Cell(ISheet sheet, string name)
        {
            // Only the defined name's row and column are used, applied to the given sheet, as
            // ExcelAgent does for its cloned sheet. A name the template lacks throws, and GetRow
            // returns null for a row the sheet does not have.
            var cell = new CellReference(sheet.Workbook.GetName(name).RefersToFormula);
            return sheet.GetRow(cell.Row).GetCell(cell.Col);
        }
    }
}
