/*
 * Static holder for a private name prefix that ends in a dot.
 */
namespace IxveNor.BusinessEventSystem.NonTableChangeLogEntries;

public static class NonTableLogEntryNameBuilder
{
    private const string Prefix = "NonTableLogEntry.";
}
