/// <summary>
/// The platform state in which an elevator takes up and down calls: standing at a node, so a call
/// never cuts a trip short.
/// </summary>
public static class ResponsiveState
{
	public const CNodeMovingPlatform2D.State RESPONSIVE = CNodeMovingPlatform2D.State.IDLE;
}
