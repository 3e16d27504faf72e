namespace GartaTro.Collector.Common;

/// <summary>
/// Button choices offered in a modal dialog.
/// </summary>
public enum ModalButtonType
{
    Ok,
    Retry,
    Close,
    // Further choices the desktop program's dialogs use.
    OK,
    OKCancel,
    YesNo,
    Continue,
    Cancel
};
