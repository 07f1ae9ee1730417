// Stand-in for the old ExcelDataReader 2.x API (assembly "Excel", namespace Excel), which no package
// registry serves. Only what the program calls: ExcelReaderFactory.CreateBinaryReader(Stream) for an
// Excel 97-2003 .xls file, and IExcelDataReader.AsDataSet(). It hands on to ExcelDataReader 3.6.0 and
// builds the DataSet itself (ExcelDataReader.DataSet is not served): one DataTable per sheet, named after
// the sheet, columns Column0, Column1, ... and every row as data (the first row is not taken as headers).
namespace Excel
{
    using System.Data;
    using System.IO;

    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new ExcelBinaryReader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }
    }

    public interface IExcelDataReader
    {
        DataSet AsDataSet();
    }

    internal class ExcelBinaryReader : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader reader;

        public ExcelBinaryReader(ExcelDataReader.IExcelDataReader reader)
        {
            this.reader = reader;
        }

        public DataSet AsDataSet()
        {
            var result = new DataSet();
            reader.Reset();
            do
            {
                var table = new DataTable(reader.Name);
                while (reader.Read())
                {
                    while (table.Columns.Count < reader.FieldCount)
                        table.Columns.Add("Column" + table.Columns.Count, typeof(object));

                    var values = new object[table.Columns.Count];
                    for (int i = 0; i < reader.FieldCount; i++)
                        values[i] = reader.GetValue(i) ?? System.DBNull.Value;
                    table.Rows.Add(values);
                }
                result.Tables.Add(table);
            }
            while (reader.NextResult());
            return result;
        }
    }
}
