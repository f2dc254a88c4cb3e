/*
 * Fetches JSON from a server with a GET request and deserializes it into the caller's type. The
 * result is the type's default value when the URL is not absolute, when the status is not a
 * success, or when any exception occurs; only exceptions are logged.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Manager.Interfaces.Manager;

namespace IxveNor.Setup.Manager.Manager
{
	public class HttpManager : IHttpManager
	{
		public HttpManager(ILogger logger)
		{
			Logger = logger;
		}
		private ILogger Logger { get; }

		public async Task<TResult> ExecuteRequestAsync<TResult>(string url, string route, CancellationToken cancellationToken)
		{
			try
			{
				var httpClientReqHandler = new HttpClientHandler();
				if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
				{
					using var httpClient = new HttpClient(httpClientReqHandler);
					var result = await httpClient.GetAsync(new Uri(uri, route), cancellationToken);
					if (result.IsSuccessStatusCode)
					{
						return await result.Content.ReadFromJsonAsync<TResult>(cancellationToken: cancellationToken);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogWarning(ex, $"Fehler beim Laden der Serverinformationen für URL " + url);
				return default;
			}

			return default;
		}
	}
}
