/*
 * Extension that appends a worksheet, shown as a table in TableStyleMedium2 and built from a list
 * of items; an empty list adds no sheet and a null list throws.
 */
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Generators;
using System.Collections.Generic;
using System.Linq;

namespace Collector.Next.Common
{
	public static class ExcelGenerationHelper
	{
		public static void AddSheet<T>(this ExcelDocumentGenerator generator, IList<T> data)
		{
			if (data.Any())
			{
				var sheetGenerator = new ExcelTableSheetGenerator(new GenericDataSource<T>(data),"TableStyleMedium2");
				generator.AddSheetGenerator(sheetGenerator);
			}
		}

	}
}
