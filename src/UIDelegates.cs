// 界面回调（全局）

/// <summary>
/// A mail picked in the mail list.
/// </summary>
public delegate void SelMailDelegate(PokeMon.Mail mail);

/// <summary>
/// A popup menu entry was tapped.
/// </summary>
public delegate void PopupMenuCallback(PopupMenuItem item);

/// <summary>
/// DlgConfirm's answer: the caller's param and the response, 0 for OK and 1 for Cancel.
/// </summary>
public delegate void OnDlgConfirmReturn(object param, int response);

/// <summary>
/// Namespace of the UI callbacks, imported by RoleProxy; the callbacks it uses are declared
/// above and in PokeMon.
/// </summary>
namespace UICallbacks
{
}
