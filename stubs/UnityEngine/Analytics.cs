// Plain stand-in for Unity's analytics package: the namespace the postcard scene names, and
// nothing is sent anywhere.
namespace UnityEngine.Analytics
{
	public static class Analytics { }
}
