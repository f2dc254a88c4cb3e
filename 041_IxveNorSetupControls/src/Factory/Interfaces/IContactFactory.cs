/*
 * Contract for filling a TextBlock with sidebar contact lines and icons, taking their images from
 * the given icon list.
 */
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration.Sidebar;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxveNor.Setup.Controls.Factory.Interfaces
{
    public interface IContactFactory
    {
        void CreateContact(TextBlock textBlock, Sidebar model, List<Icon> icons);
    }
}
