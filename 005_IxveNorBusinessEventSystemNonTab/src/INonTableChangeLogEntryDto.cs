/*
 * Implementing entry types report their change-log type name statically, with no instance needed.
 */
namespace IxveNor.BusinessEventSystem.NonTableChangeLogEntries;

public interface INonTableChangeLogEntryDto
{
    static abstract string GetChangeLogTypeName();
}
