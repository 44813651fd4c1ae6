// Stand-in for the report web service's client and the ERP's Oracle database behind it: it runs the
// document's Oracle SQL on a PostgreSQL server on this machine that holds the tables of intex.sql.
// The connection string comes from the REPORT_SERVICE_DB environment variable, loopback by default.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace WebDataDIServBL
{
    public class IntexReptServBLClient
    {
        public const string DefaultConnection = "Host=127.0.0.1;Database=intex;Username=intex;Password=intex";

        // An Oracle outer-join mark: "a = b(+)" keeps the rows without a match on b's side.
        private static readonly Regex OuterMark = new Regex(@"([\w.]+)\s*=\s*([\w.]+)\(\+\)");

        /// <summary>
        /// Runs the command text with the values bound to its :NAME parameters and hands back what
        /// Oracle would: one table, column names in upper case, numbers as decimal.
        /// </summary>
        public DataSet ExecuteQuery(string commandText, Dictionary<string, object> parameters)
        {
            using (var connection = new NpgsqlConnection(Environment.GetEnvironmentVariable("REPORT_SERVICE_DB") ?? DefaultConnection))
            {
                connection.Open();
                var command = new NpgsqlCommand(OuterJoins(commandText, connection), connection);
                foreach (var parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                var table = new DataTable();
                using (var reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        table.Columns.Add(reader.GetName(i).ToUpperInvariant(), IsNumber(reader.GetFieldType(i)) ? typeof(decimal) : reader.GetFieldType(i));
                    while (reader.Read())
                    {
                        var row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                            if (!reader.IsDBNull(i))
                                // Dividing by 1.000… drops the trailing zeros of numeric division:
                                // 250000/100 gives 2500, as Oracle's NUMBER does.
                                row[i] = table.Columns[i].DataType == typeof(decimal) ? Convert.ToDecimal(reader.GetValue(i)) / 1.000000000000000000000000000000000m : reader.GetValue(i);
                        table.Rows.Add(row);
                    }
                }
                var result = new DataSet();
                result.Tables.Add(table);
                return result;
            }
        }

        private static bool IsNumber(Type type)
        {
            return type == typeof(decimal) || type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(double) || type == typeof(float);
        }

        /// <summary>
        /// Turns the (+) marks into a LEFT JOIN: the table they mark (one per query, as in the
        /// document's SQL) moves to the end of the FROM list and is joined on those conditions; the
        /// other tables are cross joined so that the ON clause may name any of them.
        /// </summary>
        private static string OuterJoins(string sql, NpgsqlConnection connection)
        {
            var marks = OuterMark.Matches(sql).Cast<Match>().ToList();
            if (marks.Count == 0)
                return sql;
            Group from = Regex.Match(sql, @"\bFROM\s+(.*?)\s+WHERE\b", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1];
            var tables = from.Value.Split(',').Select(t => t.Trim()).ToList();
            string outer = OuterTable(tables, marks[0].Groups[2].Value, connection);
            tables.Remove(outer);
            string joins = string.Join(" CROSS JOIN ", tables) + " LEFT JOIN " + outer + " ON "
                + string.Join(" AND ", marks.Select(m => m.Groups[1].Value + " = " + m.Groups[2].Value));
            return OuterMark.Replace(sql.Substring(0, from.Index) + joins + sql.Substring(from.Index + from.Length), "1 = 1");
        }

        /// <summary>The FROM item ("INTEX.GSCOLOR", "GSCOLOR H") that owns the column.</summary>
        private static string OuterTable(List<string> tables, string column, NpgsqlConnection connection)
        {
            int dot = column.LastIndexOf('.');
            if (dot > 0)
                return tables.First(t => t.Split(' ', '.').Contains(column.Substring(0, dot), StringComparer.OrdinalIgnoreCase));
            var owners = new List<string>();
            var lookup = new NpgsqlCommand("SELECT table_name FROM information_schema.columns WHERE table_schema = 'intex' AND column_name = @column", connection);
            lookup.Parameters.AddWithValue("column", column.ToLowerInvariant());
            using (var reader = lookup.ExecuteReader())
                while (reader.Read())
                    owners.Add(reader.GetString(0));
            return tables.First(t => owners.Contains(t.Split(' ')[0].Split('.').Last(), StringComparer.OrdinalIgnoreCase));
        }
    }
}
