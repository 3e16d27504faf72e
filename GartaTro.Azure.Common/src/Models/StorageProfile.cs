/*
 * Image and disks of a VM; the OS disk and the data disks share the DataDisk type.
 */
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Models
{
	public class StorageProfile
	{
		public ImageReference ImageReference { get; set; }
		
		public DataDisk OsDisk { get; set; }
		
		public IList<DataDisk> DataDisks { get; set; }
	}
}
