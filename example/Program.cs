using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Windows;
using WebDataDIServBL;
using WPFExcelReport;

namespace AB55DIExample
{
    /// <summary>
    /// Does the host's part: creates the document, hands it its parameters and shows it. The company
    /// is the first argument, HLT by default.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var document = new AB55DI();
            document.SetUp(new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() },
                { "dsParamaters", new DataSet() },
                { "proxy", new IntexReptServBLClient() },
                { "Company", args.Length > 0 ? args[0] : "HLT" },
                { "ExcelFile", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AB55DI.xls") },
            });
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
