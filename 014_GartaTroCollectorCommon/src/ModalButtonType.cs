namespace GartaTro.Collector.Common;

/// <summary>
/// Button choices offered in a modal dialog.
/// </summary>
public enum ModalButtonType
{
    Ok,
    Retry,
    Close
};
