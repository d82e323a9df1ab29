// Stand-in for InControl (absent): the scripts only name its namespace.
namespace InControl
{
}
