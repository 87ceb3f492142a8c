using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Belvodex.Gettext.Utilities;
using NGettext;

namespace Belvodex.Gettext
{
    /// <summary>
    /// Loads the gettext catalog (.mo) of one culture and makes it the one <see cref="Translator" /> uses.
    /// </summary>
    public sealed class TranslationBundle
    {
        private readonly CultureInfo _culture;

        private TranslationBundle(CultureInfo culture)
        {
            _culture = culture;
        }

        public static TranslationBundle Create(CultureInfo culture)
        {
            return new TranslationBundle(culture);
        }

        /// <summary>
        /// Loads the first .mo resource of the satellite assembly of <paramref name="assembly" /> for the culture.
        /// Never throws: without a satellite or catalog every text translates to itself.
        /// </summary>
        public TranslationBundle LoadSatellite(Assembly assembly)
        {
            try
            {
                Assembly satellite = assembly.GetSatelliteAssembly(_culture);
                string name = satellite.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".mo", StringComparison.OrdinalIgnoreCase));
                if (name != null)
                {
                    using (var stream = satellite.GetManifestResourceStream(name))
                    {
                        Translator.Catalog = new Catalog(stream, _culture);
                    }
                }
            }
            catch (Exception)
            {
                // No satellite assembly or an unreadable catalog: keep the identity translation.
            }

            return this;
        }
    }
}
