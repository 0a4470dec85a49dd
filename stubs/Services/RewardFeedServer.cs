// Stand-in for the web server that hosts the game's reward feed (read by CWebCom); a plain stand-in:
// serves the feed it is given (RewardFeed.xml beside this file is the example's) over real HTTP on
// 127.0.0.1 at a free port, answering every GET with it, until disposed.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class RewardFeedServer : IDisposable
{
	public readonly string Url;
	readonly HttpListener listener = new HttpListener();

	public RewardFeedServer(string feed)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(Url);
		listener.Start();
		byte[] body = Encoding.UTF8.GetBytes(feed);
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				try
				{
					HttpListenerContext call = listener.GetContext();
					call.Response.ContentType = "text/xml";
					call.Response.OutputStream.Write(body);
					call.Response.Close();
				}
				catch (Exception) { }
			}
		});
	}

	public void Dispose() => listener.Close();
}
