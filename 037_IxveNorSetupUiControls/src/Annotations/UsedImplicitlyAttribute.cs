using System;

namespace IxveNor.Setup.Ui.Controls.Annotations
{
    /// <summary>
    /// Marks a member that is used only implicitly (by bindings or reflection), so code analysis
    /// does not report it as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
