// Stand-in for the transport under UnityEngine.Networking: a real HTTP GET with
// System.Net.Http.HttpClient, run asynchronously; an unreachable network
// (Application.internetReachability == NotReachable) fails at once.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal static class Transfer
	{
		private static readonly HttpClient client = new HttpClient();

		// Calls done(body, error) once; error is null on a 2xx answer.
		public static void Get(string url, CancellationToken cancel, Action<byte[], string> done)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				done(null, "Cannot resolve destination host");
				return;
			}
			Task.Run(async () =>
			{
				try
				{
					using (var response = await client.GetAsync(url, cancel))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync(cancel);
						done(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
					}
				}
				catch (Exception e)
				{
					done(null, e is OperationCanceledException && cancel.IsCancellationRequested ? "Request aborted" : e.Message);
				}
			});
		}
	}
}
