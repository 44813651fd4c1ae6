/*
 * Builds the report data for warp-knit slitting confirmation sheets from Oracle order tables, in
 * three variants: by weaving order (GetABPOS), by sample order (GetSAMPLEORDER) and by technical
 * sample (GetTECHSAMPLE). Each variant runs one main query, converts its text columns from
 * Latin-1-carried bytes to GB2312, then enriches every result row through per-row lookups that
 * write straight into that row: GetABAUFM, GetABFOLGE and GetZUTEI. The finished table replaces
 * any table of the same name in the caller's DataSet. All methods share the inherited
 * orlReadCommand and dsResult fields, so nested lookups overwrite them while an outer method is
 * still working. Every method logs exceptions through Tracer.Error and returns the DataSet as it
 * stood.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
    {
    /// <summary>
    /// 经编分条确认单
    /// </summary>
        public class AB55DIData : BaseFunction
        {

            public AB55DIData()
                : base()
            {
            }
            /// <summary>
            /// Hands the dictionary unchanged to the BaseFunction constructor; nothing else is set
            /// here.
            /// </summary>
            public AB55DIData(Dictionary<string, object> DicGlobalPara)
                    : base(DicGlobalPara)
            {
            }
            //坯布打印语句
            public DataSet GetABPOS(DataSet dsTarget, DataRow dwABPOS)
            {
                // Used both to rename the query result and to find and replace the table of that
                // name in dsTarget.
                string strTableName = "ABPOS";
                try
                {
                    // orlReadCommand is an inherited field shared by every method here, so the
                    // nested calls below replace it with their own commands.
                    orlReadCommand = OracleDB.CreateCommand();
                    // One row per weft yarn of the order. WEAVINGORDER strips leading zeros
                    // through TO_NUMBER: KRS 'W1', LFD '001234', POS '010' gives 'W1-1234-10'. QTY
                    // is TRUNC(ABPSOLLMENGE1/100/WAKEAFAKTR*1000), so 50000 with factor 250 gives
                    // 2000. WARPQTY, WARPINGORDER, SPPART and LSNAME1 start as placeholders for
                    // the per-row lookups to fill. GSCOLOR is outer-joined, so COLOR may be NULL.
                    orlReadCommand.CommandText = "SELECT Distinct ''AS LSNAME1,ABPAUFKRS ,ABPAUFLFD,ABPAUFPOS, "
                          + " ABPAUFKRS ||'-'||TO_NUMBER(ABPAUFLFD)||'-'||TO_NUMBER(ABPAUFPOS) AS WEAVINGORDER, ABPSTARTDAT, "
                          + " TRIM(ABPART)||'-'||TRIM(ABPFARBE)||'-'||TRIM(ABPVAR) AS ARTICLE, "
                          + " ABPSOLLMENGE1/100 AS GREIGEQTY,TRUNC(ABPSOLLMENGE1/100/WAKEAFAKTR*1000)AS QTY,0 AS WARPQTY, "
                          + " TRIM(GAART)||'/'||TRIM(GAVAR)||'/'||TRIM(GAFARBE) AS YARN, "
                          + " TRIM(GSGARNBEZ)||TRIM(GSHANDLNR) AS DES,'' WARPINGORDER,'' AS SPPART, "
                          + " GSCBEZ AS COLOR,GAKG1/100 AS REQUIREMENT,GAKG3/100 AS ALLOCATION,(GAKG5-GAKG6)/100 AS REMAIN "
                          + " FROM INTEX.ABPOS,INTEX.WASTKE,INTEX.LIEFDAT,INTEX.GAAUF,INTEX.GSDAT,INTEX.GSCOLOR  "
                          + " WHERE  ABPMANDANT = WAKMANDANT AND ABPART = WAKART "
                          + " AND TRIM(ABPVAR) = TRIM(WAKVAR) AND ABPFARBE = WAKWCOL  "
                          + " AND ABPMANDANT = GAMANDANT AND ABPAUFKRS = GAAUFKRS "
                          + " AND ABPAUFLFD = GAAUFLFD AND ABPAUFPOS = GAAUFPOS AND GAMANDANT = GSMANDANT "
                          + " AND GAART = GSART "
                          + " AND GAVAR = GSVAR AND GAMANDANT = GSCMANDANT(+)  "
                          + " AND GAART = GSCART(+) AND GAVAR = GSCVAR(+) "
                          + " AND GAFARBE = GSCFARBE(+) "
                          + " AND  GASA in ('732','733') AND GADISPOKZ = 'B' AND ABPAUFKRS = :ABPAUFKRS AND ABPAUFLFD=:ABPAUFLFD AND ABPAUFPOS = :ABPAUFPOS ";

                    // Values are bound untrimmed, exactly as the row holds them, unlike the
                    // trimmed binding in GetABFOLGE.
                    orlReadCommand.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                    orlReadCommand.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                    orlReadCommand.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                    // dsResult is also an inherited field; the nested lookups below assign it
                    // again.
                    dsResult =  Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        // Only the first returned table is renamed, and the loops below find it by
                        // that name.
                        dsResult.Tables[0].TableName = strTableName;
                        byte[] bytes;
                        string utfString;
                        foreach (DataRow dr in dsResult.Tables["ABPOS"].Rows)
                        {

                            // The text reaches .NET one character per byte. ISO-8859-1 maps each
                            // such character back to the same byte value, so this recovers the raw
                            // bytes and reads them again as GB2312. A two-byte GB2312 character
                            // that arrives as two Latin-1 characters thus becomes one character.
                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["DES"].ToString().Trim());//输出编码
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["DES"] = utfString;

                            // A NULL COLOR from the outer join turns into an empty string via
                            // ToString, so there is nothing to convert.
                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["COLOR"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["COLOR"] = utfString;

                        }


                    }
                    // foreach captures the collection it started with, so the nested calls that
                    // reassign dsResult do not change which tables this loop visits. If nothing
                    // came back, dsTarget is left as passed apart from AcceptChanges.
                    foreach (DataTable myTable in dsResult.Tables)
                    {
#region                 合并 联机校
                        // A fresh working DataSet per result table is enriched first, and only
                        // then copied into dsTarget.
                        DataSet bkTarget = new DataSet();
                        bkTarget = ImportDataTable(bkTarget, myTable);
 #endregion 
                    DataTable dtABPOS = bkTarget.Tables["ABPOS"];
                      #region                 Tables数据组装
                    // Each call writes into the row itself: GetABAUFM sets WARPINGORDER and
                    // WARPQTY, GetABFOLGE sets LSNAME1, and GetZUTEI sets SPPART from this row's
                    // WEAVINGORDER and YARN. They must run before the loop below, which reads
                    // WARPQTY.
                    foreach (DataRow dr in dtABPOS.Rows) 
                    {
                        bkTarget = GetABAUFM(bkTarget, dr);
                        bkTarget = GetABFOLGE(bkTarget, dr);
                        bkTarget = GetZUTEI(bkTarget, dr);
                    }
                     double WARPQTY = 0;
                    double QTY = 0;
                    double REQUIREMENT = 0;
                    // Rescales each yarn requirement from the whole order down to the warped
                    // quantity.
                    foreach (DataRow drr in bkTarget.Tables["ABPOS"].Rows)
                    {
                        WARPQTY = System.Convert.ToDouble(drr["WARPQTY"].ToString());
                        QTY = System.Convert.ToDouble(drr["QTY"].ToString());
                        REQUIREMENT = System.Convert.ToDouble(drr["REQUIREMENT"].ToString());

                        // WARPQTY 1500, QTY 2000 and REQUIREMENT 80 give 1500/2000*80 = 60.
                        REQUIREMENT = (WARPQTY / QTY) * REQUIREMENT;

                        // Rounded to two places; 33.3333 becomes 33.33.
                        drr["REQUIREMENT"] = Math.Round(REQUIREMENT, 2);
                    }
#endregion
                    // Rows from an earlier call are cleared before the new table is imported under
                    // the same name.
                    if (dsTarget.Tables.Contains(strTableName))
                            dsTarget.Tables[strTableName].Clear();
                        dsTarget = ImportDataTable(dsTarget, bkTarget.Tables["ABPOS"]);
                    }
                    // Marks every row in dsTarget as unchanged after the import.
                    dsTarget.AcceptChanges();
                }

                catch (Exception ex)
                {
                    // Any exception ends the method here, and dsTarget is returned in whatever
                    // state it had reached.
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }
         
 
            //取织造供应商名称
            public DataSet GetABFOLGE(DataSet dsTarget, DataRow dwABPOS)
            {
                // The supplier result is imported into the passed DataSet under this name,
                // replacing earlier rows.
                string strTableName = "ABFOLGE";
                try
                {
                    orlReadCommand = OracleDB.CreateCommand();
                    // Looks up supplier names for the order's ABFOLGE rows through LIEFDAT. The
                    // query is fixed to ABFMANUELKZ 'N' and ABFMANDANT '00'.
                    orlReadCommand.CommandText = "SELECT DISTINCT B.LSNAME1 FROM ABFOLGE A,LIEFDAT B " + " WHERE A.ABFMANDANT = B.LSMANDANT AND A.ABFLIEFNR = B.LSLIEFNR AND ABFMANUELKZ = 'N' AND ABFMANDANT = '00' AND ABFAUFKRS = :ABFAUFKRS  " + " AND ABFAUFLFD = :ABFAUFLFD AND ABFAUFPOS = :ABFAUFPOS ";
                    // Key parts are trimmed before binding, unlike the other lookups here.
                    orlReadCommand.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString().Trim();
                    orlReadCommand.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString().Trim();
                    orlReadCommand.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString().Trim();
                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        dsResult.Tables[0].TableName = strTableName;
                        byte[] bytes;
                        string utfString;
                        string strColName = "";
                        // Each supplier name is converted from Latin-1-carried bytes to GB2312 and
                        // copied into the caller's row. With several suppliers the last one read
                        // stays in LSNAME1. With none, the row keeps the value it already had.
                        foreach (DataRow dr in dsResult.Tables["ABFOLGE"].Rows)
                        {
                            strColName = "LSNAME1";

                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr[strColName].ToString().Trim());//输出编码
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr[strColName] = utfString;
                            dwABPOS["LSNAME1"] = dr["LSNAME1"];
                        }
                    }

                    // dsTarget here is the caller's working set, so its ABFOLGE table holds only
                    // the most recent lookup's rows.
                    foreach (DataTable myTable in dsResult.Tables)
                    {
                        if (dsTarget.Tables.Contains(strTableName))
                            dsTarget.Tables[strTableName].Clear();
                        dsTarget = ImportDataTable(dsTarget, myTable);
                    }
                    dsTarget.AcceptChanges();
                }

                catch (Exception ex)
                {
                    // The exception is logged and the DataSet is returned unchanged from that
                    // point on.
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }

            //取纬纱用量
            public DataSet GetGAAUF(DataSet dsTarget, DataRow dwABPOS)
            {
                string strTableName = "GAAUF";
                try
                {
                    orlReadCommand = OracleDB.CreateCommand();
                    // Lists the order's weft yarns. GAKG7 is derived in the query as GAKG5-GAKG6,
                    // and DES joins GSAGARNNR, GSGARNBEZ and GSHANDLNR after trimming.
                    orlReadCommand.CommandText = "SELECT DISTINCT GAART, GAVAR,GAFARBE,GSCBEZ,GAKG1,GAKG3,GAKG5,GAKG6, "
                          + " GAKG5-GAKG6 AS GAKG7,TRIM(GSAGARNNR)||TRIM(GSGARNBEZ)||TRIM(GSHANDLNR) AS DES "
                          + " FROM INTEX.GAAUF,INTEX.GSDAT ,INTEX.GSCOLOR WHERE GAMANDANT = GSMANDANT AND GAART = GSART "
                          + " AND GAVAR = GSVAR AND GAMANDANT = GSCMANDANT(+) AND GAART = GSCART(+) AND GAVAR = GSCVAR(+) "
                          + " AND GAFARBE = GSCFARBE(+) "
                          + " AND GASA in ('732','733') AND GADISPOKZ = 'B' "
                          + " AND GAAUFKRS = :GAAUFKRS AND GAAUFLFD=:GAAUFLFD AND GAAUFPOS=:GAAUFPOS";

                    orlReadCommand.Parameters.Add("GAAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                    orlReadCommand.Parameters.Add("GAAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                    orlReadCommand.Parameters.Add("GAAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                    // QTY and QUANTITY are read before the query runs, so a row lacking either
                    // column throws into the catch without touching the database.
                    double QTY = System.Convert.ToDouble(dwABPOS["QTY"].ToString());
                    double QUANTITY = System.Convert.ToDouble(dwABPOS["QUANTITY"].ToString());

                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        dsResult.Tables[0].TableName = strTableName;
                        // The five weight columns handed to DivideBy100; this query leaves them
                        // undivided, where the ABPOS query divides in SQL.
                        Queue queueDivide = new Queue();
                        queueDivide.Enqueue("GAKG1");
                        queueDivide.Enqueue("GAKG3");
                        queueDivide.Enqueue("GAKG5");
                        queueDivide.Enqueue("GAKG6");
                        queueDivide.Enqueue("GAKG7");
                        DivideBy100(dsResult.Tables[strTableName], queueDivide);
                        // Marks the scaled values as unchanged before the row edits below.
                        dsResult.AcceptChanges();
                        byte[] bytes;
                        string utfString;
                        double REQUIREMENT;
                        foreach (DataRow dr in dsResult.Tables[strTableName].Rows)
                        {
                            // Same Latin-1 to GB2312 conversion as in GetABPOS, applied to DES and
                            // then to GSCBEZ.
                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["DES"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["DES"] = utfString;

                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["GSCBEZ"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["GSCBEZ"] = utfString;

                            // Scales GAKG1 by QUANTITY/QTY: with QUANTITY 1000, QTY 2000 and GAKG1
                            // 80 after division, it becomes 40.
                            REQUIREMENT = System.Convert.ToDouble(dr["GAKG1"].ToString());
                            REQUIREMENT = QUANTITY / QTY * REQUIREMENT;
                            dr["GAKG1"] = Math.Round(REQUIREMENT, 2);
                        }
                        // Reports how many weft yarn rows were found.
                        ReflectionStudio.Core.Events.Tracer.Speak("共有" + dsResult.Tables[strTableName].Rows.Count + "种纬纱");
                    }
                    // Replaces any existing GAAUF table in dsTarget with this result.
                    foreach (DataTable myTable in dsResult.Tables)
                    {
                        if (dsTarget.Tables.Contains(strTableName))
                            dsTarget.Tables[strTableName].Clear();
                        dsTarget = ImportDataTable(dsTarget, myTable);
                    }
                    dsTarget.AcceptChanges();
                }
                catch (Exception ex)
                {
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }


            //坯布打印的语句
            public DataSet GetABAUFM(DataSet dsTarget, DataRow dwABPOS)
            {
                    // Used only to rename the query result; this method adds no table to dsTarget.
                    string strTableName = "ABAUFM";
                try
                {
                    orlReadCommand = OracleDB.CreateCommand();
                    // Finds ABAUFM rows whose ABAVK fields point at the given order, restricted to
                    // ABPOS rows of type 'VW'. ABAAPOS is compared as text, so '0001' itself is
                    // excluded. WARPQTY per row is ABASANZSTK*ABASSTKLG/1000, so 600 and 2500 give
                    // 1500.
                    orlReadCommand.CommandText = "SELECT distinct ABAAUFKRS||'-'||TO_NUMBER(ABAAUFLFD)||'-'||TO_NUMBER(ABAAUFPOS) AS WARPINGORDER, "
                       + " ABASANZSTK*ABASSTKLG/1000 as WARPQTY "
                       + " FROM ABAUFM,ABPOS"
                       + " WHERE ABAAUFKRS = ABPAUFKRS AND ABAAUFLFD = ABPAUFLFD "
                       + " AND ABAAUFPOS = ABPAUFPOS AND ABAAPOS >'0001' AND ABPAUFART = 'VW' " 
                       + " AND  ABAVKAUFKRS = :ABAVKAUFKRS AND ABAVKAUFLFD=:ABAVKAUFLFD AND ABAVKAUFPOS=:ABAVKAUFPOS";

                    // The passed row's ABPAUF values are bound to the ABAVK columns, searching
                    // from the referenced order back to its ABAUFM rows.
                    orlReadCommand.Parameters.Add("ABAVKAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                    orlReadCommand.Parameters.Add("ABAVKAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                    orlReadCommand.Parameters.Add("ABAVKAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        dsResult.Tables[0].TableName = strTableName;
                        string WARPINGORDER="";
                        double WARPQTY = 0;
                        // Joins all warping orders with a trailing ';' each, for example
                        // 'K-12-1;K-13-1;', and sums their WARPQTY.
                        foreach (DataRow dr in dsResult.Tables[strTableName].Rows)
                        {
                            WARPINGORDER = WARPINGORDER + dr["WARPINGORDER"].ToString()+";";
                            WARPQTY = WARPQTY +  System.Convert.ToDouble(dr["WARPQTY"].ToString());
                        }
                        // An empty result still writes '' and 0, overwriting the placeholders from
                        // the main query.
                        dwABPOS["WARPINGORDER"] = WARPINGORDER;
                        dwABPOS["WARPQTY"] = WARPQTY;
                    }
               }
                catch (Exception ex)
                {
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                // Returns dsTarget untouched; the only result is the change to dwABPOS.
                return dsTarget;
            }

            public DataSet GetZUTEI(DataSet dsTarget, DataRow dwABPOS)
            {
                try
                {
                    orlReadCommand = OracleDB.CreateCommand();
                    // Rebuilds the ZUTEI key in the same formats used in GetABPOS, order with '-'
                    // and leading zeros stripped, yarn with '/' after trimming, so it matches the
                    // row's WEAVINGORDER and YARN text.
                    orlReadCommand.CommandText = "SELECT DISTINCT TRIM(ZUSPPART) AS ZUSPPART "
                       + " FROM ZUTEI "
                       + " WHERE ZUAUFKRS||'-'||TO_NUMBER(ZUAUFLFD)||'-'||TO_NUMBER(ZUAUFPOS) = :ORDERNO "
                       + " AND TRIM(ZUART)||'/'||TRIM(ZUVAR)||'/'||TRIM(ZUFARBE) = :YARN ";

                    // Both values come from columns the main query computed, so a row lacking
                    // WEAVINGORDER or YARN throws into the catch.
                    orlReadCommand.Parameters.Add("ORDERNO", OracleType.NVarChar).Value = dwABPOS["WEAVINGORDER"].ToString();
                    orlReadCommand.Parameters.Add("YARN", OracleType.NVarChar).Value = dwABPOS["YARN"].ToString();


                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        dsResult.Tables[0].TableName = "ZUTEI";
                        string ZUSPPART = "";
                        foreach (DataRow dr in dsResult.Tables["ZUTEI"].Rows)
                        {
                            // Distinct ZUSPPART values, each followed by ';', for example
                            // 'A1;B2;'; no rows gives an empty string.
                            ZUSPPART = ZUSPPART + dr["ZUSPPART"].ToString()+";";
                        }
                        dwABPOS["SPPART"] = ZUSPPART;
                    }
                }
                catch (Exception ex)
                {
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                // Like GetABAUFM, the lookup only changes the passed row and returns dsTarget as
                // given.
                return dsTarget;
            }

            //坯布打印的语句
            public DataSet BuildAB55DIData(DataSet dsTarget, DataRow dwABPOS)
            {
                try
                {
                    // GetABPOS catches its own exceptions, so this handler only sees what escapes
                    // that one.
                    dsTarget = GetABPOS(dsTarget, dwABPOS);
                }
                catch (Exception ex)
                {
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }

            //坯布打印语句
            public DataSet GetSAMPLEORDER(DataSet dsTarget, DataRow dwABPOS)
            {
                string strTableName = "SAMPLEORDER";
                try
                {
                    orlReadCommand = OracleDB.CreateCommand();
                    // The given order is A; B are its ABAUFM rows, and C is the order each B
                    // points to through its ABAVK fields, so the output describes C's yarns.
                    // WARPQTY and WARPINGORDER come from the join, and REQUIREMENT is rescaled in
                    // SQL by the same WARPQTY/QTY ratio GetABPOS applies afterwards. ORDER BY
                    // 1,2,3,4 sorts by LSNAME1, which is empty on every row, then by C's key
                    // parts.
                    orlReadCommand.CommandText = "SELECT Distinct ''AS LSNAME1,C.ABPAUFKRS ,C.ABPAUFLFD,C.ABPAUFPOS,  "
                          + "  C.ABPAUFKRS ||'-'||TO_NUMBER(C.ABPAUFLFD)||'-'||TO_NUMBER(C.ABPAUFPOS) AS WEAVINGORDER,  "
                          + "  C.ABPSTARTDAT, TRIM(C.ABPART)||'-'||TRIM(C.ABPFARBE)||'-'||TRIM(C.ABPVAR) AS ARTICLE,   "
                          + "  C.ABPSOLLMENGE1/100 AS GREIGEQTY,TRUNC(C.ABPSOLLMENGE1/100/E.WAKEAFAKTR*1000) AS QTY,  "
                          + "  B.ABASANZSTK*B.ABASSTKLG/1000 as WARPQTY,  "
                          + "  TRIM(F.GAART)||'/'||TRIM(F.GAVAR)||'/'||TRIM(F.GAFARBE) AS YARN, TRIM(G.GSGARNBEZ)||TRIM(GSHANDLNR) AS DES,  "
                          + "  A.ABPAUFKRS||'-'||TO_NUMBER(A.ABPAUFLFD)||'-'||TO_NUMBER(A.ABPAUFPOS) AS WARPINGORDER,  "
                          + "  H.GSCBEZ AS COLOR,F.GAKG3/100 AS ALLOCATION,'' AS SPPART,  "
                          + "  ROUND((B.ABASANZSTK*B.ABASSTKLG/1000)/TRUNC(C.ABPSOLLMENGE1/100/E.WAKEAFAKTR*1000)*F.GAKG1/100,2) AS REQUIREMENT,  "
                          + "  (F.GAKG5-F.GAKG6)/100 AS REMAIN "
                          + "  FROM ABPOS A,ABAUFM B,ABPOS C,WASTKE E,GAAUF F,GSDAT G,GSCOLOR H "
                          + "  WHERE A.ABPMANDANT =B.ABAMANDANT AND A.ABPAUFKRS = B.ABAAUFKRS "
                          + "  AND A.ABPAUFLFD = B.ABAAUFLFD AND A.ABPAUFPOS = B.ABAAUFPOS "
                          + "  AND B.ABAMANDANT = C.ABPMANDANT AND B.ABAVKAUFKRS = C.ABPAUFKRS "
                          + "  AND B.ABAVKAUFLFD = C.ABPAUFLFD AND B.ABAVKAUFPOS = C.ABPAUFPOS "
                          + "  AND C.ABPMANDANT = E.WAKMANDANT AND C.ABPART = E.WAKART "
                          + "  AND TRIM(C.ABPVAR) = TRIM(E.WAKVAR) AND C.ABPFARBE = E.WAKWCOL "
                          + "  AND C.ABPMANDANT = F.GAMANDANT AND C.ABPAUFKRS = F.GAAUFKRS "
                          + "  AND C.ABPAUFLFD = F.GAAUFLFD AND C.ABPAUFPOS = F.GAAUFPOS AND F.GAMANDANT = G.GSMANDANT "
                          + "  AND F.GAART = G.GSART AND F.GAVAR = G.GSVAR AND F.GAMANDANT = H.GSCMANDANT(+) "
                          + "  AND F.GAART = H.GSCART(+) AND F.GAVAR = H.GSCVAR(+) "
                          + "  AND F.GAFARBE = H.GSCFARBE(+) "
                          + " AND  F.GASA IN ('732','733') AND B.ABAAPOS > '0001' AND A.ABPAUFKRS = :ABPAUFKRS AND A.ABPAUFLFD=:ABPAUFLFD AND A.ABPAUFPOS = :ABPAUFPOS "
                          + "  ORDER BY 1,2,3,4";

                    // The key is read from KRS, LFD and POS columns, not the ABPAUF names the
                    // other lookups use.
                    orlReadCommand.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["KRS"].ToString();
                    orlReadCommand.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["LFD"].ToString();
                    orlReadCommand.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["POS"].ToString();

                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        // Renamed so the enrichment loop and the replacement in dsTarget can find
                        // it by name.
                        dsResult.Tables[0].TableName = strTableName;
                        byte[] bytes;
                        string utfString;
                        foreach (DataRow dr in dsResult.Tables[strTableName].Rows)
                        {

                            // Same Latin-1 to GB2312 conversion as in GetABPOS, applied to DES and
                            // COLOR.
                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["DES"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["DES"] = utfString;

                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["COLOR"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["COLOR"] = utfString;

                        }


                    }
                    // Each result table is copied into a new working DataSet before its rows are
                    // enriched.
                    foreach (DataTable myTable in dsResult.Tables)
                    {
                        #region                 合并 联机校
                        DataSet bkTarget = new DataSet();
                        bkTarget = ImportDataTable(bkTarget, myTable);

                         DataTable dtSAMPLEORDER = bkTarget.Tables["SAMPLEORDER"];
                        #region                 Tables数据组装
                        // GetABAUFM is not needed because the join already filled WARPQTY and
                        // WARPINGORDER; the rows use C's key columns, which GetABFOLGE reads.
                        foreach (DataRow dr in dtSAMPLEORDER.Rows)
                        {
                            bkTarget = GetABFOLGE(bkTarget, dr);
                            bkTarget = GetZUTEI(bkTarget, dr);
                        }

                        #endregion
                        #endregion
                        // Existing SAMPLEORDER rows are cleared before the enriched table goes in.
                        if (dsTarget.Tables.Contains(strTableName))
                            dsTarget.Tables[strTableName].Clear();
                        dsTarget = ImportDataTable(dsTarget, bkTarget.Tables["SAMPLEORDER"]);
                    }
                    dsTarget.AcceptChanges();
                }

                catch (Exception ex)
                {
                    // Logged; dsTarget is returned as far as it was filled.
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }

            //坯布打印的语句
            public DataSet BuildSAMPLEORDERData(DataSet dsTarget, DataRow dwABPOS)
            {
                try
                {
                    // GetSAMPLEORDER handles its own exceptions; this catch only covers anything
                    // escaping it.
                    dsTarget = GetSAMPLEORDER(dsTarget, dwABPOS);
                    
                }
                catch (Exception ex)
                {
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }

            //坯布打印语句
            public DataSet GetTECHSAMPLE(DataSet dsTarget, DataRow dwABPOS)
            {
                string strTableName = "TECHSAMPLE";
                try
                {
                    orlReadCommand = OracleDB.CreateCommand();
                    // Same A to B to C path as the sample order query, but with no yarn tables, so
                    // one row per warping order. YARN, DES, COLOR, REQUIREMENT, ALLOCATION and
                    // REMAIN are empty literals. Here WARPQTY is the
                    // TRUNC(ABPSOLLMENGE1/100/WAKEAFAKTR*1000) value that GetABPOS calls QTY.
                    orlReadCommand.CommandText = "SELECT Distinct ''AS LSNAME1,C.ABPAUFKRS ,C.ABPAUFLFD,C.ABPAUFPOS,  "
                          + "  C.ABPAUFKRS ||'-'||TO_NUMBER(C.ABPAUFLFD)||'-'||TO_NUMBER(C.ABPAUFPOS) AS WEAVINGORDER,  "
                          + "  C.ABPSTARTDAT, TRIM(C.ABPART)||'-'||TRIM(C.ABPFARBE)||'-'||TRIM(C.ABPVAR) AS ARTICLE,   "
                          + "  C.ABPSOLLMENGE1/100 AS GREIGEQTY,TRUNC(C.ABPSOLLMENGE1/100/E.WAKEAFAKTR*1000) AS WARPQTY,  "
                          + " "
                          + "  '' AS YARN,'' AS DES,  "
                          + "  A.ABPAUFKRS||'-'||TO_NUMBER(A.ABPAUFLFD)||'-'||TO_NUMBER(A.ABPAUFPOS) AS WARPINGORDER,  "
                          + "  '' AS COLOR,'' AS REQUIREMENT,'' AS ALLOCATION,  "
                          + "  '' AS REMAIN "
                          + "  FROM ABPOS A,ABAUFM B,ABPOS C,WASTKE E "
                          + "  WHERE A.ABPMANDANT =B.ABAMANDANT AND A.ABPAUFKRS = B.ABAAUFKRS "
                          + "  AND A.ABPAUFLFD = B.ABAAUFLFD AND A.ABPAUFPOS = B.ABAAUFPOS "
                          + "  AND B.ABAMANDANT = C.ABPMANDANT AND B.ABAVKAUFKRS = C.ABPAUFKRS "
                          + "  AND B.ABAVKAUFLFD = C.ABPAUFLFD AND B.ABAVKAUFPOS = C.ABPAUFPOS "
                          + "  AND C.ABPMANDANT = E.WAKMANDANT AND C.ABPART = E.WAKART "
                          + "  AND TRIM(C.ABPVAR) = TRIM(E.WAKVAR) AND C.ABPFARBE = E.WAKWCOL "
                          + " AND A.ABPAUFKRS = :ABPAUFKRS AND A.ABPAUFLFD=:ABPAUFLFD AND A.ABPAUFPOS = :ABPAUFPOS "
                          + "  ORDER BY 1,2,3,4";
                    
                    // Like GetSAMPLEORDER, the key comes from the KRS, LFD and POS columns.
                    orlReadCommand.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["KRS"].ToString();
                    orlReadCommand.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["LFD"].ToString();
                    orlReadCommand.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["POS"].ToString();

                    dsResult = Connect2Proxy(orlReadCommand);
                    if (dsResult.Tables.Count > 0)
                    {
                        dsResult.Tables[0].TableName = strTableName;
                        // The report fills SPPART for every row; this query has none, so it is added empty.
                        dsResult.Tables[strTableName].Columns.Add("SPPART", typeof(string));
                        byte[] bytes;
                        string utfString;
                        foreach (DataRow dr in dsResult.Tables[strTableName].Rows)
                        {

                            // DES and COLOR are selected as '' literals, which Oracle returns as
                            // NULL, so these conversions produce empty strings.
                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["DES"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["DES"] = utfString;

                            bytes = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dr["COLOR"].ToString().Trim());
                            utfString = System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
                            dr["COLOR"] = utfString;

                        }
                    }
                    // Enrichment happens in a separate working DataSet before the result replaces
                    // the caller's table.
                    foreach (DataTable myTable in dsResult.Tables)
                    {
                        #region                 合并 联机校
                        DataSet bkTarget = new DataSet();
                        bkTarget = ImportDataTable(bkTarget, myTable);

                        DataTable dtTECHSAMPLE = bkTarget.Tables["TECHSAMPLE"];
                        #region                 Tables数据组装
                        // Only the supplier name is looked up; there is no yarn to match in ZUTEI.
                        foreach (DataRow dr in dtTECHSAMPLE.Rows)
                        {
                            bkTarget = GetABFOLGE(bkTarget, dr);
                        }

                        #endregion 
#endregion
                        // Earlier TECHSAMPLE rows are cleared so only this call's rows remain.
                        if (dsTarget.Tables.Contains(strTableName))
                            dsTarget.Tables[strTableName].Clear();
                        dsTarget = ImportDataTable(dsTarget, bkTarget.Tables["TECHSAMPLE"]);
                    }
                    dsTarget.AcceptChanges();
                }

                catch (Exception ex)
                {
                    // Logged; dsTarget is returned in whatever state it had reached.
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }

            //坯布打印的语句
            public DataSet BuildTECHSAMPLEData(DataSet dsTarget, DataRow dwABPOS)
            {
                try
                {
                    // GetTECHSAMPLE already catches its own exceptions, so this handler rarely
                    // sees one.
                    dsTarget = GetTECHSAMPLE(dsTarget, dwABPOS);

                }
                catch (Exception ex)
                {
                    ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
                }
                return dsTarget;
            }
        }
    }
