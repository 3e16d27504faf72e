/*
 * Builds the rows of a report's details sheet. Each ExcelDetailsRow pairs a title with a prepared
 * OpenXML cell, and GetRows returns three of them in a fixed order.
 */
namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    using GartaTro.ExcelGeneration.Models;
    using DocumentFormat.OpenXml.Spreadsheet;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class DetailsDataSource
    {
        public List<ExcelDetailsRow> GetRows()
        {
            var rows = new List<ExcelDetailsRow>();

            // The date is taken in UTC at the moment GetRows runs, so each call stamps a new time.
            rows.Add(new ExcelDetailsRow
            {
                Title = "Date",
                Value = new Cell { CellValue = new CellValue(DateTime.UtcNow), DataType = CellValues.Date, StyleIndex = 6 }
            });

            // The version comes from the assembly that contains this code, not from the
            // application that calls it.
            rows.Add(new ExcelDetailsRow
            {
                Title = "Collector Build Version",
                Value = new Cell { CellValue = new CellValue(Assembly.GetExecutingAssembly().GetName().Version.ToString()), DataType = CellValues.String }
            });
            rows.Add(new ExcelDetailsRow
            {
                Title = "Glossary Knowledge Base Article Link",
                Value = new Cell { CellValue = new CellValue("https://support.example/kbdoc/en-us/000232331"), StyleIndex = 19, DataType = CellValues.String }
            });

            return rows;
        }
    }
}
