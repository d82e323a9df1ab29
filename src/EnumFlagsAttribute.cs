using UnityEngine;

/// <summary>
/// Marks a flags enum field, which the editor shows as a mask; nothing happens at run time.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
