// Stand-in for Excel, the host program the reports are written through: the agent copies the
// template's sheet, fills its cells by their defined names and saves a real .xls, through the NPOI
// package. A Windows path such as C:\obvezo.w\Report\X.xls lands under the folder that the
// REPORT_DRIVE environment variable names (the drive mapped there), by default "drive" in the
// working folder.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ExcelAgents
{
    public class ExcelAgent
    {
        public string Company;
        public string strExcelFile;

        private HSSFWorkbook workbook;
        private ISheet sheet;
        private string file;

        /// <summary>Loads the template workbook.</summary>
        public void Open(string path)
        {
            using (var stream = File.OpenRead(LocalPath(path)))
                workbook = new HSSFWorkbook(stream);
        }

        /// <summary>
        /// Copies the sheet titleSheet as newSheet, which the cells are then written to, and keeps
        /// file for Save. The callers pass empty strings as the last two arguments.
        /// </summary>
        public void CreateNewSheet(string file, string titleSheet, string newSheet, string option1, string option2)
        {
            this.file = file;
            sheet = workbook.CloneSheet(workbook.GetSheetIndex(titleSheet));
            int index = workbook.GetSheetIndex(sheet);
            workbook.SetSheetName(index, newSheet);
            workbook.SetActiveSheet(index);
        }

        /// <summary>Writes the value, as text, into the new sheet's cell that the name points to.</summary>
        public void SetCellValue(string name, string value, bool asText)
        {
            CellReference cell = NamedCell(name) ?? throw new ArgumentException("The template names no cell " + name, "name");
            IRow row = sheet.GetRow(cell.Row) ?? sheet.CreateRow(cell.Row);
            (row.GetCell(cell.Col) ?? row.CreateCell(cell.Col)).SetCellValue(value);
        }

        /// <summary>The text of the new sheet's cell that the name points to; null when the template has no such name.</summary>
        public string GetCellValue(string name)
        {
            CellReference cell = NamedCell(name);
            if (cell == null)
                return null;
            ICell value = sheet.GetRow(cell.Row)?.GetCell(cell.Col);
            return value == null ? "" : value.ToString();
        }

        /// <summary>Hides the new sheet's row of the cell that the name points to.</summary>
        public void HideRow(string name)
        {
            CellReference cell = NamedCell(name);
            (sheet.GetRow(cell.Row) ?? sheet.CreateRow(cell.Row)).ZeroHeight = true;
        }

        /// <summary>Writes the workbook to the given file, or with "" to the file of CreateNewSheet.</summary>
        public void Save(string path)
        {
            string target = LocalPath(path == "" ? file : path);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            using (var stream = File.Create(target))
                workbook.Write(stream);
        }

        public void Close()
        {
            workbook.Close();
            workbook = null;
            sheet = null;
        }

        private CellReference NamedCell(string name)
        {
            IName defined = workbook.GetName(name);
            return defined == null ? null : new CellReference(defined.RefersToFormula);
        }

        /// <summary>Maps a Windows drive path under REPORT_DRIVE where paths are not Windows paths.</summary>
        public static string LocalPath(string path)
        {
            Match drive = Regex.Match(path, @"^[A-Za-z]:\\(.*)$");
            if (!drive.Success || Path.DirectorySeparatorChar == '\\')
                return path;
            string root = Environment.GetEnvironmentVariable("REPORT_DRIVE") ?? Path.GetFullPath("drive");
            return Path.Combine(new[] { root }.Concat(drive.Groups[1].Value.Split('\\')).ToArray());
        }
    }
}
