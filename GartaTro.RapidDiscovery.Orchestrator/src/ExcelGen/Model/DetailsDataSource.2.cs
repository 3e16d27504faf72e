/*
 * Builds the title and value rows for a workbook's details section: the UTC date, the build
 * version of the executing assembly and a glossary reference. Each call makes a new list, so the
 * date reflects the moment GetRows runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GartaTro.ExcelGeneration.Models;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Reflection;
using DocumentFormat.OpenXml;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailsDataSource
    {
        public List<ExcelDetailsRow> GetRows()
        {
            var rows = new List<ExcelDetailsRow>();
            // The date cell is typed as a date with style index 6, and uses UTC rather than local
            // time.
            rows.Add(
                 new ExcelDetailsRow()
                 {
                     Title = "Date",
                     Value = new Cell()
                     {
                         CellValue = new CellValue(DateTime.UtcNow), DataType = CellValues.Date, StyleIndex = 6
                     }
                 });

            // Reads the version of the assembly containing this code, not that of any caller.
            rows.Add(
                new ExcelDetailsRow()
                {
                    Title = "Collector Build Version",
                    Value = new Cell() { CellValue = new CellValue(Assembly.GetExecutingAssembly().GetName().Version.ToString()), DataType = CellValues.String }
                });

            // Fixed text stored as a string cell with its own style index 19.
            rows.Add(
                new ExcelDetailsRow()
                {
                    Title = "Glossary Knowledge Base Article Link",
                    Value = new Cell() { CellValue = new CellValue("https://support.example/articles/rapid-discovery-excel-definitions"), StyleIndex = 19, DataType = CellValues.String }
                });

            return rows;
        }
    }
}
