// Stand-in for UnityEngine's Debug: log lines go to standard output (engine replacement; see README).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Write("Exception: ", string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" System.RuntimeMethodHandle.") && !l.Contains(" InvokeStub_"))));
        }

        static void Write(string prefix, object message)
        {
            lock (typeof(Debug)) Console.WriteLine("[log] " + prefix + (message ?? "Null"));
        }
    }
}
