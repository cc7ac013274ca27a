// Stand-in for the Unity engine: UnityEngine.Events. Scripts import it and call nothing; this keeps the namespace.
namespace UnityEngine.Events
{
	internal static class Placeholder { }
}
