// Stand-in for the UnityEngine.iOS namespace: src only imports it (NativePermissionChecker.cs) and
// calls none of its members, so it holds one empty Device class to exist.
namespace UnityEngine.iOS
{
	public static class Device
	{
	}
}
