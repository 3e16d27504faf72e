/*
 * Turns a sequence of objects into header columns and rows of Open XML cells by reflection. The
 * constructor reads the type's SheetAttribute and caches, once, the properties that carry
 * ColumnAttribute. GetColumns and GetRows both walk that one cached list, so headers and cells
 * line up by position. Rows are built lazily: each enumeration of GetRows reads the data again and
 * calls the property getters at that moment.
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
    public class GenericDataSource<TData> : IExcelSheetDataSource, IExcelTableSheetDataSource
    {
        private readonly string sheetName;
        private readonly bool hideHeaders;
        private readonly bool autosizeColumns;
        private readonly IEnumerable<TData> data;
        private readonly List<(PropertyInfo propertyInfo, ColumnAttribute columnAttribute)> columnsInfo;

        public GenericDataSource(IEnumerable<TData> data, string sheetName = null)
        {
            var typeData = typeof(TData);
            var sheetAttribute = GetSheetAttribute(typeData);

            ValidationHelper.ValidateNullObject(sheetAttribute, nameof(SheetAttribute));
            ValidationHelper.ValidateNullObject(data, nameof(data));

            this.data = data;
            // Precedence is a non-blank argument, then the attribute's Name, then the type name;
            // for example, "  " with a null attribute Name on type Order gives "Order".
            this.sheetName = string.IsNullOrWhiteSpace(sheetName) ? sheetAttribute.Name ?? typeData.Name : sheetName;
            this.hideHeaders = sheetAttribute.HideHeaders;
            this.autosizeColumns = sheetAttribute.EnableAutosizeColumns;
            this.columnsInfo = GetColumnsInfo(typeData);
        }

        public string GetSheetName()
        {
            return sheetName;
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
            foreach (var (propertyInfo, columnAttribute) in columnsInfo)
            {
                yield return new ExcelTableColumn
                {
                    Width = GetColumnWidth(columnAttribute),
                    Text = GetColumnName(columnAttribute, propertyInfo)
                };
            }
        }

        public IEnumerable<IEnumerable<Cell>> GetRows()
        {
            foreach (var item in data)
            {
                yield return CreateRow(item);
            }
        }

        private SheetAttribute GetSheetAttribute(Type type)
        {
            // Passing false means a SheetAttribute declared only on a base class is not found.
            return type.GetCustomAttribute<SheetAttribute>(false);
        }

        private List<(PropertyInfo propertyInfo, ColumnAttribute columnAttribute)> GetColumnsInfo(Type type)
        {
            var info = new List<(PropertyInfo propertyInfo, ColumnAttribute columnAttribute)>();
            // Properties without ColumnAttribute are skipped, and columns follow the order
            // GetProperties returns, which reflection does not guarantee to be declaration order.
            var dataProperties = type.GetProperties()
                                     .Where(w => w.GetCustomAttribute<ColumnAttribute>(false) != null);

            // With no marked properties the list is empty, so headers are empty and every row
            // yields no cells.
            if (!dataProperties.Any()) { return new List<(PropertyInfo propertyInfo, ColumnAttribute columnAttribute)>(); }

            foreach (var propertyInfo in dataProperties)
            {
                var columnAttribute = propertyInfo.GetCustomAttribute<ColumnAttribute>(false);
                info.Add((propertyInfo, columnAttribute));
            }

            return info;
        }

        private IEnumerable<Cell> CreateRow(TData item)
        {
            foreach (var (propertyInfo, columnAttribute) in columnsInfo)
            {
                var columnType = columnAttribute.Type;
                var value = propertyInfo.GetValue(item);

                // Dates take this numeric path only when a non-zero style index is set. With index
                // 0 they fall through and are written as invariant text such as "01/01/2000
                // 00:00:00".
                if (columnType == DataType.Date && value != null &&  columnAttribute.StyleIndex != 0)
                {
                    // The value must box a DateTime, or the cast throws. ToOADate counts days from
                    // 1899-12-30, so 2000-01-01 gives 36526 and noon adds 0.5.
                    var dateValue = ((DateTime) value).ToOADate();
                    var textAsDate = dateValue.ToString(CultureInfo.InvariantCulture);

                    yield return new Cell
                    {
                        DataType = CellValues.Number,
                        CellValue = new CellValue(textAsDate),
                        StyleIndex = columnAttribute.StyleIndex
                    };

                    continue;
                }

                if (columnType == DataType.Boolean && value != null)
                {
                    // Written as "1" or "0", the form a boolean cell value takes.
                    var textAsBoolean = ((bool) value) ? "1" : "0";
                    // Casting DataType.Boolean (0) gives CellValues.Boolean, because DataType's
                    // numbers match the CellValues members.
                    yield return new Cell
                    {
                        DataType = (CellValues) columnType,
                        CellValue = new CellValue(textAsBoolean),
                        StyleIndex = columnAttribute.StyleIndex
                    };

                    continue;
                }

                // Null values of any type reach this point and become an empty cell that still
                // carries the column's type and style.
                var text = string.Empty;

                if (value != null)
                {
                    // Invariant culture keeps the output independent of the thread culture, so 1.5
                    // is always written as "1.5" and never as "1,5".
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                }

                yield return new Cell
                {
                    DataType = (CellValues) columnType,
                    CellValue = new CellValue(text),
                    StyleIndex = columnAttribute.StyleIndex
                };
            }
        }

        private double GetColumnWidth(ColumnAttribute columnAttribute)
        {
            // A CustomWidth of zero or less, the constructor default, falls back to 9.
            if (columnAttribute != null &&  columnAttribute.CustomWidth > 0)
            {
                return columnAttribute.CustomWidth;
            }

            return 9D;
        }

        private string GetColumnName(ColumnAttribute columnAttribute, PropertyInfo propertyInfo)
        {
            // A null attribute Name leaves the property name as the header text.
            return columnAttribute.Name ?? propertyInfo.Name;
        }
    }
}
