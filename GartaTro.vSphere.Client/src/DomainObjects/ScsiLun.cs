/*
 * Describes one SCSI logical unit: display and canonical names, type, vendor, model, SCSI level,
 * block size and count, an SSD flag and vStorage support.
 */
namespace GartaTro.vSphere.Client.DomainObjects;

public class ScsiLun
{
    public string? DisplayName
    {
        get;
        set;
    }

    public string? CanonicalName
    {
        get;
        set;
    }

    public string? LunType
    {
        get;
        set;
    }

    public string? Vendor
    {
        get;
        set;
    }

    public string? Model
    {
        get;
        set;
    }

    /// <summary>
    /// Nullable, so an unreported level stays distinct from zero; IsSsd is nullable in the same
    /// way, for the same reason.
    /// </summary>
    public int? ScsiLevel
    {
        get;
        set;
    }

    public long BlocksSize
    {
        get;
        set;
    }

    public long BlocksCount
    {
        get;
        set;
    }

    public bool? IsSsd
    {
        get;
        set;
    }

    public string? VStorageSupport
    {
        get;
        set;
    }
}
