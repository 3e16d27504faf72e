/*
 * Records one sample's timestamp and its interval as an integer.
 */
using System;

namespace GartaTro.vSphere.Client.DomainObjects;

public class PerfSampleInfo
{
    public DateTime Timestamp
    {
        get;
        set;
    }

    public int Interval
    {
        get;
        set;
    }
}
