/// <summary>
/// Tag names compared with CompareTag; the same values as CGameConstants' TAG_ constants.
/// </summary>
public static class CTags
{
	public const string Glass = "Glass";
	public const string Enemy = "Enemy";
}
