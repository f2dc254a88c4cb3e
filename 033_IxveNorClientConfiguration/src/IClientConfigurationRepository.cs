/*
 * Declares one member returning a list of System.Text.Json converters.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace IxveNor.Client.Configuration;

public interface IClientConfigurationRepository
{
    IList<JsonConverter> IsConfigurationFileExisting();
}
