namespace IxveNor.Wpf.Dialog
{
    public enum DialogIcons
    {
        Information,
    }
}
