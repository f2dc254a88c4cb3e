/*
 * Names the two standard charts of accounts, SKR03 and SKR04, as enum values.
 */
namespace IxveNor.StandardEBilanzKontenzuordnungEditor.Core.Kontenzuordnung.Enums;

public enum Kontenrahmen
{
    SKR03,
    SKR04,
}
