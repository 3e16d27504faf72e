/*
 * Turns a list of records into table-sheet data by reading attributes off the record type. The
 * constructor reads the class-level SheetAttribute for the sheet name and flags, and caches each
 * public property that carries a ColumnAttribute. GetColumns and GetRows both walk that cached
 * list, so headers and row cells always come out in the same order. Rows and cells are produced
 * lazily, so property values are read only when the consumer enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.ExcelGeneration.DataSources
{
    public class GenericDataSource<TData> : IExcelSheetDataSource
    {
        private readonly string sheetName;
        private readonly bool hideHeaders;
        private readonly bool autosizeColumns;
        private readonly IEnumerable<TData> data;
        /// <summary>
        /// Pairs of each property and its ColumnAttribute, built once in the constructor; their
        /// order sets the column order for headers and cells alike.
        /// </summary>
        private readonly List<(PropertyInfo info, ColumnAttribute attribute)> columnsInfo;

        public GenericDataSource(IEnumerable<TData> data, string sheetName = null)
        {
            var type = typeof(TData);
            var sheetAttribute = GetSheetAttribute(type);

            // The record type must carry SheetAttribute directly, because inherited attributes are
            // not read. Both the attribute and the data go through ValidationHelper before any
            // field is set.
            ValidationHelper.ValidateNullObject(sheetAttribute, nameof(SheetAttribute));
            ValidationHelper.ValidateNullObject(data, nameof(data));

            this.data = data;
            // Name precedence is a non-blank argument, then the attribute's Name, then the type
            // name; for a class Order with a nameless SheetAttribute and no argument, the sheet is
            // called Order.
            this.sheetName = string.IsNullOrWhiteSpace(sheetName) ? (sheetAttribute.Name ?? type.Name) : sheetName;
            this.hideHeaders = sheetAttribute.HideHeaders;
            this.autosizeColumns = sheetAttribute.EnableAutosizeColumns;
            this.columnsInfo = this.GetColumnsInfo(type);
        }

        public string GetSheetName()
        {
            return this.sheetName;
        }

        public bool IsHeaderHidden()
        {
            return hideHeaders;
        }

        public bool AreColumnsAutosized()
        {
            return autosizeColumns;
        }

        public IEnumerable<ExcelTableColumn> GetColumns()
        {
            foreach (var columnInfo in this.columnsInfo)
            {
                var propertyInfo = columnInfo.info;
                var columnAttribute = columnInfo.attribute;

                yield return new ExcelTableColumn
                {
                    Width = this.GetColumnWidth(columnAttribute),
                    Text = this.GetColumnName(columnAttribute, propertyInfo)
                };
            }
        }

        /// <summary>
        /// Each call re-enumerates the data, and each row's cells are built only when that row is
        /// iterated.
        /// </summary>
        public IEnumerable<IEnumerable<Cell>> GetRows()
        {
            foreach (var item in this.data)
                yield return this.CreateRow(item);
        }

        private SheetAttribute GetSheetAttribute(Type type)
        {
            return type.GetCustomAttribute<SheetAttribute>(false);
        }

        private List<(PropertyInfo info, ColumnAttribute attribute)> GetColumnsInfo(Type type)
        {
            // Only properties with a ColumnAttribute declared on them become columns, in the order
            // Type.GetProperties returns; a type with none gives an empty list and therefore rows
            // with no cells.
            var properties = type.GetProperties().Where(x => x.GetCustomAttribute<ColumnAttribute>(false) != null);
            if (!properties.Any())
            {
                return new List<(PropertyInfo info, ColumnAttribute attribute)>();
            }

            var propertiesInfo = new List<(PropertyInfo info, ColumnAttribute attribute)>();
            foreach (var propertyInfo in properties)
            {
                var attribute = propertyInfo.GetCustomAttribute<ColumnAttribute>(false);
                propertiesInfo.Add((propertyInfo, attribute));
            }

            return propertiesInfo;
        }

        private double GetColumnWidth(ColumnAttribute columnAttribute)
        {
            // A CustomWidth of zero or less, including the attribute's default, falls back to
            // width 9, while 15 stays 15.
            return (columnAttribute != null && columnAttribute.CustomWidth > 0) ? columnAttribute.CustomWidth : 9d;
        }

        private string GetColumnName(ColumnAttribute columnAttribute, PropertyInfo propertyInfo)
        {
            // Falls back to the property name only when Name is null.
            return columnAttribute.Name ?? propertyInfo.Name;
        }

        /// <summary>
        /// Yields one cell per cached column, carrying that column's StyleIndex, and chooses the
        /// cell's form from the column DataType and the value.
        /// </summary>
        private IEnumerable<Cell> CreateRow(TData item)
        {
            foreach (var columnInfo in this.columnsInfo)
            {
                var propertyInfo = columnInfo.info;
                var columnAttribute = columnInfo.attribute;
                var type = columnAttribute.Type;
                var value = propertyInfo.GetValue(item);
                string text;
                // Dates become number cells holding the OLE Automation serial, so the time of day
                // is the fraction (noon adds 0.5); the value must be a DateTime or the cast
                // throws. With the default style index, a date goes through the general text path
                // below instead.
                if (type == DataType.Date && value != null && columnAttribute.StyleIndex != default)
                {
                    var number = ((DateTime)value).ToOADate();
                    text = number.ToString(CultureInfo.InvariantCulture);
                    yield return new Cell
                    {
                        DataType = CellValues.Number,
                        CellValue = new CellValue(text),
                        StyleIndex = columnAttribute.StyleIndex
                    };
                    continue;
                }

                // Booleans are written as 1 or 0, the form a Boolean cell value takes; the value
                // must be a bool or the cast throws.
                if (type == DataType.Boolean && value != null)
                {
                    text = ((bool) value) ? "1" : "0";
                    yield return new Cell
                    {
                        DataType = (CellValues)type,
                        CellValue = new CellValue(text),
                        StyleIndex = columnAttribute.StyleIndex
                    };
                    continue;
                }


                // Everything else, and any null value, becomes invariant-culture text typed by
                // casting the DataType to CellValues; null gives an empty cell value, and 1.5
                // stays 1.5 whatever the current culture.
                text = string.Empty;
                if (value != null)
                {
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                }

                yield return new Cell
                {
                    DataType = (CellValues)type,
                    CellValue = new CellValue(text),
                    StyleIndex = columnAttribute.StyleIndex
                };
            }
        }
    }
}
