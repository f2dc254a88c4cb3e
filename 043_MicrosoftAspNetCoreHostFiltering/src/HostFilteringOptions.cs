namespace Microsoft.AspNetCore.HostFiltering
{
    /// <summary>
    /// Specifies allowed hosts. Requests from hosts that are not specified may be handled differently (e.g.
    /// rejected). If you are not sure which hosts to allow, enable <see cref="AllowEmptyHosts" />.
    /// </summary>
    public class HostFilteringOptions
    {
        /// <summary>
        /// Gets or sets a value that determines if requests with an empty host are allowed. Defaults to true.
        /// </summary>
        public bool AllowEmptyHosts { get; set; } = true;

        /// <summary>
        /// Gets or sets a value that determines if a HTTP 400 error response is returned in the case of an disallowed host.
        /// Failure messages disabled by default in order to reduce the risk of host name reflection vulnerabilities.
        /// </summary>
        public bool IncludeFailureMessage { get; set; } = false;
    }
}
