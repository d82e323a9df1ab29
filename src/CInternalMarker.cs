/// <summary>
/// Empty internal class with no members, state or behaviour.
/// </summary>
internal class CInternalMarker
{
}
