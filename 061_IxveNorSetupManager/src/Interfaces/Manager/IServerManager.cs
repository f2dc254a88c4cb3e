/*
 * Declares fetching a server's Version for a program name, given a login information file.
 */
using IxveNor.Setup.Models.Interfaces;
using System;
using System.Threading.Tasks;

namespace IxveNor.Setup.Manager.Interfaces.Manager
{
    public interface IServerManager 
    {
        Task<Version> GetServerVersion(IComparablePath loginInformationFile, string programName);
    }
}
