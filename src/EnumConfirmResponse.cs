/// <summary>
/// DlgConfirm's response numbers as OnDlgConfirmReturn gets them: 0 for OK, 1 for Cancel or Escape.
/// </summary>
public enum EnumConfirmResponse
{
	Yes = 0,
}
