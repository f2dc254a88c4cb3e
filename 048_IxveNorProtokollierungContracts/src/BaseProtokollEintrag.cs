/*
 * Base for log entries, where each entry stores a severity level fixed at construction.
 */
namespace IxveNor.Protokollierung.Contracts
{
    public abstract class BaseProtokollEintrag
    {
        protected BaseProtokollEintrag(ProtokollEintragLevel level)
        {
            Level = level;
        }

        public ProtokollEintragLevel Level { get; }
    }
}
