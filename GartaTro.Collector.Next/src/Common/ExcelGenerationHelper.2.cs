/*
 * Lets an ExcelDocumentGenerator take a typed list as one more sheet, wrapped in a
 * GenericDataSource and drawn as a TableStyleMedium2 table.
 */
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Generators;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Collector.Next.Common
{
  public static class ExcelGenerationHelper
  {
    /// <summary>
    /// Adds the sheet.
    /// </summary>
    /// <param name="generator">The generator.</param>
    /// <param name="data">The data.</param>
    public static void AddSheet<T>(this ExcelDocumentGenerator generator, IList<T> data)
    {
      // An empty list adds no sheet, so the workbook never gets an empty table; a null list throws
      // from Any.
      if (data.Any())
      {
        var dataSource = new GenericDataSource<T>(data);
        var sheetGenerator = new ExcelTableSheetGenerator(dataSource, TableStyles.TableStyleMedium2);
        generator.AddSheetGenerator(sheetGenerator);
      }
    }
  }
}
