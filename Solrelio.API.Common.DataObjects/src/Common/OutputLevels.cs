/*
 * Names the four output levels as lowercase string constants, from Micro up to Full.
 */
namespace Solrelio.API.Common.DataObjects.Common
{
    public static class OutputLevels
    {
        public const string Micro = "micro";
        public const string Small = "small";
        public const string Medium = "medium";
        public const string Full = "full";
    }
}
