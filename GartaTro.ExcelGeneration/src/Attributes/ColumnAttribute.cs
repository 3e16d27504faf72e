/*
 * Marks a property as a table column and sets its header name, cell type, width and style.
 */
using System;
using System.Linq;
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
            DefaultStyleIndex styleIndex = DefaultStyleIndex.DefaultCellFormat,
            string header = null,
            DataType dataType = DataType.Text,
            int width = 0,
            DefaultStyleIndex defaultStyleIdx = DefaultStyleIndex.DefaultCellFormat,
            DefaultStyleIndex defaultStyle = DefaultStyleIndex.DefaultCellFormat,
            DefaultStyleIndex format = DefaultStyleIndex.DefaultCellFormat,
            DefaultStyleIndex newStyleIndex = DefaultStyleIndex.DefaultCellFormat)
        {
            // Callers name the same settings in several ways; the first one given wins.
            this.Name = name ?? header;
            this.Type = type != DataType.Text ? type : dataType;
            this.CustomWidth = customWidth > 0 ? customWidth : width;
            this.StyleIndex = (uint) new[] { styleIndex, defaultStyleIdx, defaultStyle, format, newStyleIndex }
                .FirstOrDefault(s => s != DefaultStyleIndex.DefaultCellFormat);
        }

        public ColumnAttribute(string name, DataType type, DefaultStyleIndex styleIndex)
            : this(name, type, 0, styleIndex)
        {
        }

        public string Name { get; set; }

        public DataType Type { get; set; }

        public double CustomWidth { get; set; }

        public uint StyleIndex { get; private set; }

        public DataType DataType { get => this.Type; set => this.Type = value; }

        public double Width { get => this.CustomWidth; set => this.CustomWidth = value; }

        public DefaultStyleIndex CellStyle { get => (DefaultStyleIndex) this.StyleIndex; set => this.StyleIndex = (uint) value; }
    }
}
