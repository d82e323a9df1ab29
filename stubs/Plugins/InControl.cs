// Stand-in for InControl (absent): the scripts only name its namespace, which needs a type to exist
// outside this assembly.
namespace InControl
{
	internal static class InControlNamespace
	{
	}
}
