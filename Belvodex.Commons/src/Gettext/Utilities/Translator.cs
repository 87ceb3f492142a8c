using NGettext;

namespace Belvodex.Gettext.Utilities
{
    /// <summary>
    /// Gettext-style lookup in the catalog that <see cref="TranslationBundle" /> loaded; a text that the catalog
    /// lacks (or no catalog at all) translates to itself. Translate and _ also serve as string extensions.
    /// </summary>
    public static class Translator
    {
        /// <summary>
        /// The catalog in use; an empty one until a bundle is loaded.
        /// </summary>
        internal static ICatalog Catalog { get; set; } = new Catalog();

        public static string Translate(this string text)
        {
            return Catalog.GetString(text);
        }

        public static string _(this string text)
        {
            return Translate(text);
        }

        /// <summary>
        /// Translates <paramref name="format" />, then formats it with <paramref name="args" />.
        /// </summary>
        public static string TranslateFormat(string format, params object[] args)
        {
            return Catalog.GetString(format, args);
        }

        /// <inheritdoc cref="TranslateFormat" />
        public static string Format(string format, params object[] args)
        {
            return TranslateFormat(format, args);
        }

        /// <summary>
        /// Picks the singular or plural form for <paramref name="n" /> and formats it with n, e.g. "{0} Style" for 1 gives "1 Style".
        /// </summary>
        public static string TranslateNum(string singular, string plural, long n)
        {
            return Catalog.GetPluralString(singular, plural, n, n);
        }
    }
}
