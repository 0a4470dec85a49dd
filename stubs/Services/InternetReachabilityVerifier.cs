// Stand-in for the Internet Reachability Verifier; a plain stand-in that really checks: Initialize()
// makes an HTTP GET of CheckUrl (set by whoever runs the game; none set = Offline) with a short
// timeout. A 2xx answer is NetVerified, another answer Error, no answer Offline.
using System;
using System.Net.Http;

public class InternetReachabilityVerifier
{
	public enum Status { PendingVerification, Offline, NetVerified, Error }

	public static string CheckUrl;
	public static InternetReachabilityVerifier Instance = new InternetReachabilityVerifier();
	public Status status = Status.PendingVerification;

	public void Initialize()
	{
		if (string.IsNullOrEmpty(CheckUrl))
		{
			status = Status.Offline;
			return;
		}
		try
		{
			using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
			using (HttpResponseMessage answer = client.Send(new HttpRequestMessage(HttpMethod.Get, CheckUrl)))
				status = answer.IsSuccessStatusCode ? Status.NetVerified : Status.Error;
		}
		catch (Exception)
		{
			status = Status.Offline;
		}
	}
}
