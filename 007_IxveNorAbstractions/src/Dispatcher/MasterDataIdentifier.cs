/*
 * Immutable pair of a string table identifier and an integer record identifier, set once in the
 * constructor. Equality is by reference, since Equals is not overridden.
 */
namespace IxveNor.Abstractions.Dispatcher
{
    public class MasterDataIdentifier
    {
        public MasterDataIdentifier(string tableIdentifier, int recordIdentifier)
        {
            TableIdentifier = tableIdentifier;
            RecordIdentifier = recordIdentifier;
        }

        public string TableIdentifier { get; }

        public int RecordIdentifier { get; }
    }
}
