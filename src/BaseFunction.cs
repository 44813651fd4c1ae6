using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ExcelAgents;
using WebDataDIServBL;

namespace WPFExcelReport
{
    /// <summary>
    /// Base of the data classes: the connection that builds the commands, the report service that
    /// runs them, and the Excel agent that the reports are written with.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public OracleCommand orlReadCommand = new OracleCommand();
        public DataSet dsResult;
        public ExcelAgent exAgent;

        public BaseFunction()
        {
        }

        /// <summary>A data object built for a report also gets the Excel agent that the report writes with.</summary>
        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>Hands the command's text and parameter values to the report service; its result comes back as one table.</summary>
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            var parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in orlCommand.Parameters)
                parameters[parameter.ParameterName] = parameter.Value;
            return proxy.ExecuteQuery(orlCommand.CommandText, parameters);
        }

        /// <summary>
        /// Adds a copy of the table to dsTarget, or, where dsTarget already has a table of that
        /// name, imports the rows into it.
        /// </summary>
        public DataSet ImportDataTable(DataSet dsTarget, DataTable dtSource)
        {
            if (dsTarget.Tables.Contains(dtSource.TableName))
            {
                foreach (DataRow dr in dtSource.Rows)
                    dsTarget.Tables[dtSource.TableName].ImportRow(dr);
            }
            else
                dsTarget.Tables.Add(dtSource.Copy());
            return dsTarget;
        }

        /// <summary>Divides each column named in the queue by 100: the ERP stores these in hundredths.</summary>
        public void DivideBy100(DataTable dtSource, Queue queueColumns)
        {
            foreach (DataRow dr in dtSource.Rows)
                foreach (string strColName in queueColumns)
                    if (dr[strColName] != DBNull.Value)
                        dr[strColName] = System.Convert.ToDecimal(dr[strColName]) / 100;
        }

        /// <summary>
        /// The comment stored in TXTIND for the prefix and key: its lines in order, decoded from
        /// gb2312 like the other text columns, one line each.
        /// </summary>
        public string GetCommentsFromTXTIND(string strPrefix, string strKey)
        {
            var lines = new List<string>();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.CommandText = "SELECT TXTITXT FROM TXTIND WHERE TXTIPIND = :TXTIPIND AND TXTISIND = :TXTISIND ORDER BY TXTIPOS";
                orlReadCommand.Parameters.Add("TXTIPIND", OracleType.NVarChar).Value = strPrefix;
                orlReadCommand.Parameters.Add("TXTISIND", OracleType.NVarChar).Value = strKey;
                dsResult = Connect2Proxy(orlReadCommand);
                foreach (DataRow dr in dsResult.Tables[0].Rows)
                {
                    byte[] bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["TXTITXT"].ToString().TrimEnd());
                    lines.Add(System.Text.Encoding.GetEncoding("gb2312").GetString(bytes));
                }
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>The last length characters of the text, or all of it when it is shorter.</summary>
        public string Right(string strText, int length)
        {
            return strText.Length > length ? strText.Substring(strText.Length - length) : strText;
        }
    }
}
