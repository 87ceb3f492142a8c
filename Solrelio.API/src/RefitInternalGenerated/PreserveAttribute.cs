/*
 * Declares a behaviourless marker attribute, allowed on types, members, constructors and delegates
 * but not assemblies or parameters, with two flags set as named arguments.
 */
namespace RefitInternalGenerated
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : System.Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }
}
