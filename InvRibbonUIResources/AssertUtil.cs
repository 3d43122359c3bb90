using System.Diagnostics;

namespace Autodesk.Inventor.InvRibbonUIResources
{
    public static class AssertUtil
    {
        /// <summary>Reports a recoverable problem to the trace listeners (the debugger's output window by default).</summary>
        public static void WriteLine(string message)
        {
            Trace.WriteLine(message, "InvRibbonUI");
        }
    }
}
