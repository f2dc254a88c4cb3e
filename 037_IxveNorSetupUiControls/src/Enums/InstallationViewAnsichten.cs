namespace IxveNor.Setup.Ui.Controls.Enums
{
    /// <summary>
    /// What the progress step shows: the advertising slide show or the installation log.
    /// </summary>
    public enum InstallationViewAnsichten
    {
        Werbung,
        Protokoll
    }
}
