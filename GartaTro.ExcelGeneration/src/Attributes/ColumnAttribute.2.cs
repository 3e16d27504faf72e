/*
 * Marks a property as one spreadsheet column and carries its header text, cell data type, width
 * and style index. GenericDataSource reads these through reflection to build both the header
 * columns and each row's cells.
 */
using System;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public DataType Type { get; set; }
        public double CustomWidth { get; set; }
        /// <summary>
        /// Get-only, so it is set just once, from the constructor's DefaultStyleIndex value cast to
        /// an unsigned integer.
        /// </summary>
        public UInt32 StyleIndex { get; }

        /// <summary>
        /// A customWidth of 0 or less leaves GenericDataSource using its default width of 9.
        /// </summary>
        public ColumnAttribute(string name = null, 
            DataType type = DataType.Text,
            int customWidth = 0,
            DefaultStyleIndex styleIndex = DefaultStyleIndex.DefaultCellFormat)
        {
            this.Name = name;
            this.Type = type;
            this.CustomWidth = customWidth;
            this.StyleIndex = (UInt32) styleIndex;
        }
    }
}
