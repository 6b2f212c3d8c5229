/*
 * IsDebugDll reports whether an assembly was built for debugging, judged by its
 * DebuggableAttribute. It returns true when that attribute is present and disables the JIT
 * optimizer.
 */
using System.Reflection;

public class DebugLibDetector{
    public static bool IsDebugDll(Assembly asm){

        object[] attribs = asm.GetCustomAttributes(typeof(System.Diagnostics.DebuggableAttribute), false);
        bool optimized = false;
        bool debugT = false;

        if(attribs.Length > 0)
        {
            System.Diagnostics.DebuggableAttribute d = attribs[0] as System.Diagnostics.DebuggableAttribute;
            if(d != null)
            {
                optimized = !d.IsJITOptimizerDisabled;
            }
        }
        else
            optimized =  true;

        return !optimized || debugT;
    }
}
