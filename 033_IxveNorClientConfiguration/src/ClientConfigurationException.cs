/*
 * Defines a configuration exception type with only a parameterless constructor.
 */
using System;

namespace IxveNor.Client.Configuration;

public class ClientConfigurationException : Exception
{
    /// <summary>
    /// A CTOR.
    /// </summary>
    public ClientConfigurationException()
    {
     
    }

}
