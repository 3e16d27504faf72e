/*
 * Marks a property as a table column and sets its header name, cell type, width and style.
 */
using System;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnAttribute : Attribute
    {
        /// <summary>
        /// customWidth arrives as an int but is stored in a settable double; styleIndex is stored
        /// as the enum's numeric value, so DateOnlyLeftAlignedCellFormat becomes 6.
        /// </summary>
        public ColumnAttribute(
            string name = null,
            DataType type = DataType.Text,
            int customWidth = 0,
            DefaultStyleIndex styleIndex = DefaultStyleIndex.DefaultCellFormat)
        {
            this.Name = name;
            this.Type = type;
            this.CustomWidth = customWidth;
            this.StyleIndex = (uint) styleIndex;
        }

        public string Name { get; set; }

        public DataType Type { get; set; }

        public double CustomWidth { get; set; }

        public uint StyleIndex { get; }
    }
}
