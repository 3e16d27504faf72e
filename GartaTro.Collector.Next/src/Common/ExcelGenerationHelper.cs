/*
 * Extension that adds a worksheet showing a list as a table in the "TableStyleMedium2" style, by
 * wrapping the list in a GenericDataSource.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Generators;

namespace GartaTro.Collector.Next.Common
{
    public static class ExcelGenerationHelper
    {
        public static void AddSheet<T>(this ExcelDocumentGenerator generator, IList<T> data)
        {
            // An empty list adds no sheet at all, and a null list throws from Any().
            if (data.Any())
            {
                var tableSheetGenerator = new ExcelTableSheetGenerator(new GenericDataSource<T>(data), "TableStyleMedium2");
                generator.AddSheetGenerator(tableSheetGenerator);
            }
        }
    }
}
