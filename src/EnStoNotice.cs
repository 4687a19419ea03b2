/// <summary>
/// The "type" of a server Notice event; UINotice shows only normal notices.
/// </summary>
public enum EnStoNotice
{
	Ntf_Normal = 0,
}
