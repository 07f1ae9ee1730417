// Stand-in for the ExcelLibrary library's ExcelLibrary.SpreadSheet namespace (ExcelLibrary is not served by
// any package registry). Only what the program calls: a Workbook of Worksheets whose Cells are set by
// [row, column], saved as an Excel 97-2003 .xls file through NPOI's HSSF writer.
namespace ExcelLibrary.SpreadSheet
{
    using System.Collections.Generic;
    using System.IO;
    using NPOI.HSSF.UserModel;

    /// <summary>
    /// Cells sit in a dictionary sorted by row, then column, and become NPOI rows and cells only
    /// when SaveToStream runs. Numbers become numeric cells, and any other value, null included,
    /// becomes text.
    /// </summary>
    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new List<Worksheet>();
        }

        public List<Worksheet> Worksheets { get; private set; }

        public void SaveToStream(Stream stream)
        {
            var workbook = new HSSFWorkbook();
            foreach (var worksheet in Worksheets)
            {
                var sheet = workbook.CreateSheet(worksheet.Name);
                foreach (var entry in worksheet.Cells.Entries)
                {
                    var row = sheet.GetRow(entry.Key.Row) ?? sheet.CreateRow(entry.Key.Row);
                    var cell = row.CreateCell(entry.Key.Column);
                    var value = entry.Value.Value;
                    if (value is double || value is int || value is long || value is decimal || value is float)
                        cell.SetCellValue(System.Convert.ToDouble(value));
                    else
                        cell.SetCellValue(value == null ? "" : value.ToString());
                }
            }
            workbook.Write(stream, true);
        }
    }

    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
            Cells = new CellCollection();
        }

        public string Name { get; private set; }

        public CellCollection Cells { get; private set; }
    }

    public class CellCollection
    {
        internal readonly SortedDictionary<(int Row, int Column), Cell> Entries = new SortedDictionary<(int Row, int Column), Cell>();

        public Cell this[int row, int column]
        {
            get
            {
                Cell cell;
                return Entries.TryGetValue((row, column), out cell) ? cell : null;
            }
            set { Entries[(row, column)] = value; }
        }
    }

    public class Cell
    {
        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
