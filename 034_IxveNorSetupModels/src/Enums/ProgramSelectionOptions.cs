namespace IxveNor.Setup.Models.Enums
{
    /// <summary>
    /// What happens to a program in the product selection.
    /// </summary>
    public enum ProgramSelectionOptions
    {
        NotIncluded,
        Installed,
        Add,
        Update,
        Repair,
        Downgrade,
        Uninstall
    }
}
