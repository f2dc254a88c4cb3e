/*
 * Loads IxveNor.Erp.Crm.Intern.Leads.dll from the folder holding this assembly and creates its
 * LeadSynchronisation type by reflection. It returns the instance as ILeadSynchronisation, or null
 * when the file is absent, loading or construction throws, or the instance doesn't implement the
 * interface.
 */
using System;
using System.IO;
using System.Reflection;
using IxveNor.Erp.Crm.Plugins.Interfaces;
using IxveNor.Erp.Crm.Plugins.Models;

namespace IxveNor.Erp.Crm.Plugins
{
    public static class Initialize
    {
        public static ILeadSynchronisation LeadSynchronisation(Func<string> getDatenPfad, Func<string> getSystemMandantPfad, Action<string, string, string> errorCallback)
        {
            try
            {
                var fileInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                var file = Path.Combine(fileInfo.FullName, "IxveNor.Erp.Crm.Intern.Leads.dll");
                if (File.Exists(file))
                {
                    var assembly = Assembly.LoadFrom(file);
                    var type = assembly.GetType("IxveNor.Erp.Crm.Intern.Leads.LeadSynchronisation");
                    // The arguments are matched to a constructor by position and type, so their
                    // order must fit the loaded type's constructor.
                    return Activator.CreateInstance(type, getDatenPfad, getSystemMandantPfad, new Models.IniParser(), errorCallback) as ILeadSynchronisation;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
