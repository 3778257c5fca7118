// Stand-in for the outside Ixvera.Proglibs.Dus debug helpers, written from what the aai library
// calls: a failed assertion or a fatal error throws.
using System;

namespace Ixvera.Proglibs.Dus
{
	public static class Dus
	{
		public static void Assert(bool condition, string message, string module = null, string file = null, int line = 0, string function = null)
		{
			if (!condition)
			{
				Fatal("Assertion failed: " + message, module, file, line, function);
			}
		}

		public static void Fatal(string message, string module = null, string file = null, int line = 0, string function = null)
		{
			throw new InvalidOperationException(module == null ? message : message + " (" + module + ", " + function + ")");
		}
	}
}
