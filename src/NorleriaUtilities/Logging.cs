using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NorleriaUtilities
{
    public static class Logging
    {
        // writes one line naming the method whose catch block called it
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogException()
        {
            // Frame 1 is the method that called this one. NoInlining keeps this method's own frame
            // in place so that index stays right.
            MethodBase caller = new StackFrame(1).GetMethod();
            Trace.WriteLine(String.Format("Exception caught in {0}.{1}", caller.DeclaringType, caller.Name));
        }
    }
}
