/*
 * Defines the suggestion type strings and maps each one to a translated display name, plural by
 * default.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.Data.Common.Models.Common
{
    public static class SuggestionTypes
    {
        public const string FontFamily = "font-family";
        public const string TypeFoundry = "type-foundry";
        public const string Author = "author";
        public const string Tag = "tag";

        /// <summary>
        /// Known types return a translated plural or singular label, so author gives Designers or
        /// Designer. Any other string, including null, is returned unchanged and untranslated.
        /// </summary>
        public static string GetNameForType(string type, bool plural = true)
        {
            switch (type)
            {
                case Author:
                    if (plural)
                        return Translator.Translate("Designers");
                    else
                        return Translator.Translate("Designer");

                case FontFamily:
                    if (plural)
                        return Translator.Translate("Fonts");
                    else
                        return Translator.Translate("Font");

                case TypeFoundry:
                    if (plural)
                        return Translator.Translate("Foundries");
                    else
                        return Translator.Translate("Foundry");

                case Tag:
                    if (plural)
                        return Translator.Translate("Keywords");
                    else
                        return Translator.Translate("Keyword");

                default:
                    return type;
            }
        }
    }
}
