using System.Collections.Generic;
using System.Data;
using ExcelAgents;

namespace WPFReportControl
{
    /// <summary>Base of the reports: the data to print and the Excel agent that writes it into the template.</summary>
    public class BaseReport
    {
        public DataSet dsSource;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>The last length characters of the text, or all of it when it is shorter.</summary>
        public string Right(string strText, int length)
        {
            return strText.Length > length ? strText.Substring(strText.Length - length) : strText;
        }

        /// <summary>
        /// Hides the template's data rows left empty: rows 01, 02, … for as long as the template
        /// names an ORDERNO cell for them, a row being empty when nothing was written to that cell.
        /// </summary>
        public void HideNullRow()
        {
            for (int iRow = 1; ; iRow++)
            {
                string CellName = "ORDERNO" + Right("00" + iRow, 2);
                string CellValue = exAgent.GetCellValue(CellName);
                if (CellValue == null)
                    return;
                if (CellValue == "")
                    exAgent.HideRow(CellName);
            }
        }
    }
}
