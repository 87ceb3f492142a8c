/*
 * Holds main-window labels for the development, internal and beta build types, back and forward
 * navigation, and sign-in, each translated once at class initialisation.
 */
using Belvodex.Gettext.Utilities;

namespace Solrelio.Translations
{
    public static class MainWindowStrings
	{
        public static readonly string DevelopmentBuild = Translator.Translate("Development Build");
        public static readonly string InternalBuild = Translator.Translate("Internal Release");
        public static readonly string BetaReleaseBuild = Translator.Translate("Beta Release");
		public static readonly string NavigationBack = Translator.Translate("Back");
		public static readonly string NavigationForward = Translator.Translate("Forward");
        public static readonly string SignIn = Translator.Translate("Sign In");
	}
}
