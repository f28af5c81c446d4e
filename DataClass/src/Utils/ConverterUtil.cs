/*
 * Converts between typed lists and DataTables by matching public property names to column names
 * through reflection, and turns images into Base64 text. ConvertListToDataTable builds one column
 * per property and one row per non-null item. ConvertDataTableToList goes the other way, parsing
 * each cell's text into the property's type. PathImageToBase64 re-encodes an image file as PNG and
 * returns a data URI, which the Word import code puts into img src attributes. ImageToBase64
 * encodes an Image already in memory and returns bare Base64. The methods keep no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DataClass.Utils
{
    public class ConverterUtil
    {
        /// <summary>
        /// Returns null, not an empty table, when the list is null or has no items. Columns follow
        /// the order that GetProperties returns.
        /// </summary>
        public static DataTable ConvertListToDataTable<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }
            DataTable dt = new DataTable();
            Type entityType = typeof(T);
            //设定类型 
            foreach (System.Reflection.PropertyInfo item in entityType.GetProperties())
            {
                // Each public property becomes a column of the same name and type; a Nullable<>
                // property gives a column of its underlying type, as DataColumn takes no Nullable<>.
                DataColumn c = new DataColumn(item.Name, Nullable.GetUnderlyingType(item.PropertyType) ?? item.PropertyType);
                dt.Columns.Add(c);
            }
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                // Null items are skipped, so the table can have fewer rows than the list has
                // items.
                if (list[i] == null) continue;
                DataRow row = dt.NewRow();
                foreach (System.Reflection.PropertyInfo item in entityType.GetProperties())
                {
                    // A null property value is stored as DBNull.Value, which is how a DataRow cell
                    // marks missing data.
                    row[item.Name] = item.GetValue(list[i], null) ?? DBNull.Value;
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Returns null when the table is null or has no rows. A column with no public property of
        /// the same name is skipped, and so is a DBNull cell, so that property keeps its default.
        /// </summary>
        public static List<T> ConvertDataTableToList<T>(DataTable dt) where T : class, new()
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            List<T> list = new List<T>();
            foreach (DataRow item in dt.Rows)
            {
                T instance = new T();
                for (int i = 0; i < item.Table.Columns.Count; i++)
                {
                    PropertyInfo pi = instance.GetType().GetProperty(item.Table.Columns[i].ColumnName);
                    if (pi != null && item[i] != System.DBNull.Value)
                    {
                        object value = item[i];
                        // A Nullable<> property is filled as its underlying type.
                        Type type = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                        // Numeric and DateTime values are parsed from the cell's text with the
                        // current culture. For example, a decimal cell 12.5 becomes "12.5" and
                        // then 12.5m again. Text that won't parse throws FormatException.
                        if (type == typeof(double))
                        {
                            value = double.Parse(item[i].ToString());
                        }
                        else if (type == typeof(int))
                        {
                            value = int.Parse(item[i].ToString());
                        }
                        else if (type == typeof(long))
                        {
                            value = long.Parse(item[i].ToString());
                        }
                        else if (type == typeof(decimal))
                        {
                            value = decimal.Parse(item[i].ToString());
                        }
                        else if (type == typeof(long))
                        {
                            value = long.Parse(item[i].ToString());
                        }
                        else if (type == typeof(float))
                        {
                            value = float.Parse(item[i].ToString());
                        }
                        else if (type == typeof(DateTime))
                        {
                            value = DateTime.Parse(item[i].ToString());
                        }
                        else if (type == typeof(byte[]))
                        {
                            value = (byte[])item[i];
                        }
                        else
                        {
                            // Every other type gets the trimmed text, so "  abc " becomes "abc".
                            // Such a property must therefore accept a string.
                            value = item[i].ToString().Trim();
                        }

                        pi.SetValue(instance, value, null);
                    }
                }
                list.Add(instance);
            }
            return list;
        }

        /// <summary>
        /// Any failure, such as a missing file or bytes that aren't an image, gives null instead of
        /// an exception.
        /// </summary>
        public static string PathImageToBase64(string path)
        {
            try
            {
                // Read through a stream, so the image holds no lock on the file.
                Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));

                using (MemoryStream m = new MemoryStream())
                {
                    image.Save(m, ImageFormat.Png);
                    byte[] imageBytes = m.ToArray();

                    // Convert byte[] to Base64 String
                    string base64String = Convert.ToBase64String(imageBytes);
                    // The data URI prefix lets the result stand directly as an img src value.
                    return "data:image/png;base64," + base64String;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike PathImageToBase64, this adds no data URI prefix, keeps the given format and lets
        /// exceptions from Save reach the caller.
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }
        }
    }
}
