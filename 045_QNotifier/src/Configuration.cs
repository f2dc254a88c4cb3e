/*
 * Extends IniFile with a configuration class that holds a private ResourceManager.
 */
using System.Resources;

namespace QNotifier
{
    public class Configuration : IniFile
    {
        #region Fields

        private ResourceManager _resource;
        #endregion
    }
}
