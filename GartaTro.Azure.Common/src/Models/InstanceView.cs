/*
 * Runtime view of a VM; its Statuses list carries codes and display text.
 */
using System.Collections.Generic;

namespace GartaTro.Azure.Common.Models
{
    public class InstanceView
    {
        public IList<InstanceViewStatus> Statuses { get; set; }
    }
}
