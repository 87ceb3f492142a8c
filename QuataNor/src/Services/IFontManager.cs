using System.Collections.Generic;
using System.Threading.Tasks;
using QuataNor.Interfaces.WcfObjects;

namespace QuataNor.Services
{
    /// <summary>
    /// Keeps the user's rented and trial fonts installed while they are available.
    /// </summary>
    public interface IFontManager
    {
        /// <summary>
        /// Applies the synchronization items changed since the last synchronization (all of them with
        /// <paramref name="force" />), then removes the fonts whose time has run out.
        /// </summary>
        Task SynchronizeFontsAsync(bool force = false);

        /// <summary>
        /// Removes every font the agent installed, e.g. when the user signs out.
        /// </summary>
        Task RemoveAllFontsAsync();

        IEnumerable<WcfFontRecord> GetInstalledFonts();
    }
}
