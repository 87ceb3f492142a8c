/*
 * Exposes, through reflection, the assembly that defines this class.
 */
using System.Reflection;

namespace Solrelio.i18n
{
    public class AssemblyHandle
    {
        /// <summary>
        /// Expression-bodied, so the lookup runs again on every read.
        /// </summary>
        public static Assembly Assembly => Assembly.GetAssembly(typeof(AssemblyHandle));
    }
}
