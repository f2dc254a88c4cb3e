/*
 * Compares two member identifiers by their Value. A null source gives false, while a null target
 * passes null to the source Value's Equals.
 */
namespace IxveNor.Abstractions.Types
{
    public static class MemberIdentifierExtensions
    {
        public static bool EqualsValue(
            this IMemberIdentifier sourceMemberIdentifier,
            IMemberIdentifier targetMemberIdentifier)
        {
            if (sourceMemberIdentifier == null)
            {
                // null can't equal stuff
                return false;
            }

            return sourceMemberIdentifier.Value.Equals(targetMemberIdentifier?.Value);
        }
    }
}
