/// <summary>
/// Declares three named modes, Free, Aligned and Mirrored, numbered 0 to 2 by default.
/// </summary>
public enum BezierControlPointMode {
	Free,
	Aligned,
	Mirrored
}
