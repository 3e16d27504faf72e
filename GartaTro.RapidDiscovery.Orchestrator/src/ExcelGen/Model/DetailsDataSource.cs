/*
 * GetRows returns a new list on every call, so callers can change it freely and each call stamps
 * its own time.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailsDataSource
    {
        public List<ExcelDetailsRow> GetRows()
        {
            var result = new List<ExcelDetailsRow>();


            // DateTime.UtcNow gives UTC, not local time, read when GetRows runs rather than when
            // the object is created.
            result.Add(new ExcelDetailsRow
            {
                Title = "Date",
                Value = new Cell { CellValue = new CellValue(DateTime.UtcNow), DataType = CellValues.Date, StyleIndex = 6 }
            });

            // The version comes from the assembly that contains this code, not from the program
            // that calls it.
            result.Add(new ExcelDetailsRow
            {
                Title = "Collector Build Version",
                Value = new Cell { CellValue = new CellValue(Assembly.GetExecutingAssembly().GetName().Version.ToString()), DataType = CellValues.String }
            });

            result.Add(new ExcelDetailsRow
            {
                Title = "Glossary Knowledge Base Article Link",
                Value = new Cell { CellValue = new CellValue("https://kb.example/support/kbdoc/233321"), StyleIndex = 19, DataType = CellValues.String }
            });

            return result;
        }

    }
}
