// Stand-in for the engine's script runtime helpers: Boo.Lang.Runtime.RuntimeServices, and the
// namespaces Boo.Lang and UnityScript.Lang that the scripts import (they hold nothing used).
namespace Boo.Lang.Runtime
{
	public class RuntimeServices
	{
		public static string op_Addition(string lhs, int rhs) => lhs + rhs;
		public static bool EqualityOperator(object lhs, object rhs) =>
			lhs is UnityEngine.Object a && (rhs == null || rhs is UnityEngine.Object) ? a == (UnityEngine.Object)rhs
			: rhs is UnityEngine.Object b && lhs == null ? b == null : Equals(lhs, rhs);
	}
}
namespace Boo.Lang { internal static class Namespace { } }
namespace UnityScript.Lang { internal static class Namespace { } }
