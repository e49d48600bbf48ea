// Stand-in for the game's server: serves each service name at http://127.0.0.1:PORT/<service name>, reading form fields and answering JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServerStub
{
	public class GameServer
	{
		public const string SESSION_COOKIE = "session";

		public ServerState State { get; private set; }

		private readonly Dictionary<string, ServiceHandler> services = new Dictionary<string, ServiceHandler>();
		private readonly HashSet<string> servicesWithoutSession = new HashSet<string>();
		private readonly Dictionary<string, Action<HttpListenerContext>> webSockets = new Dictionary<string, Action<HttpListenerContext>>();
		private HttpListener listener;
		private Thread thread;

		public GameServer(string staticModelPath)
		{
			State = new ServerState(new StaticModel(staticModelPath));
			StartServices.Register(this);
			AdminServices.Register(this);
			AreaServices.Register(this);
			BattleServices.Register(this);
			OutlawServices.Register(this);
			LotteryServices.Register(this);
			GuildServices.Register(this);
			WarServices.Register(this);
			MiscServices.Register(this);
		}

		// The server the options describe (ServerOptions), with their settings applied to its state.
		public GameServer(ServerOptions options) : this(options.StaticModelFile())
		{
			options.Apply(State);
		}

		// Applies a line of options, as the command line takes them, to the running server: its static model version, minimum version, clock.
		public void ApplyOptions(string line)
		{
			lock (State)
			{
				ServerOptions.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Apply(State);
			}
		}

		// Adds a service; unless needsSession is false, a call without a known session cookie is answered 401.
		public void AddService(string name, ServiceHandler handler, bool needsSession = true)
		{
			services[name] = handler;
			if (!needsSession)
			{
				servicesWithoutSession.Add(name);
			}
		}

		// Adds a WebSocket at ws://127.0.0.1:PORT/<name>: the handler takes the upgrade request and must not block.
		public void AddWebSocket(string name, Action<HttpListenerContext> handler)
		{
			webSockets[name] = handler;
		}

		// Starts serving on 127.0.0.1; port 0 picks a free port. Returns the port.
		public int Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
			return port;
		}

		public void Stop()
		{
			listener.Close();
			thread.Join();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				// A call still being answered when the server stops is dropped.
				try
				{
					Answer(context);
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string name = request.Url.AbsolutePath.TrimStart('/');
			int status = 200;
			object reply;

			Action<HttpListenerContext> webSocket;
			if (request.IsWebSocketRequest && webSockets.TryGetValue(name, out webSocket))
			{
				webSocket(context);
				return;
			}

			if (name.StartsWith("static/"))
			{
				AnswerStatic(name, response);
				return;
			}

			try
			{
				lock (State)
				{
					ServiceHandler handler;
					if (!services.TryGetValue(name, out handler))
					{
						throw new ServiceException(404, "unknown service " + name);
					}
					ServiceCall call = new ServiceCall(State, ReadForm(request), SessionUser(request));
					if (call.User == null && !servicesWithoutSession.Contains(name))
					{
						throw new ServiceException(401, "no session");
					}
					MiscServices.CheckStaticModelVersion(call, request.Headers["staticModelVersion"]);
					reply = handler(call);
					if (call.LoggedIn != null)
					{
						string session = ServerState.NewId();
						State.Sessions[session] = call.LoggedIn;
						response.AppendHeader("Set-Cookie", SESSION_COOKIE + "=" + session + "; Path=/");
					}
				}
			}
			catch (ServiceException e)
			{
				status = e.StatusCode;
				reply = e.Reply ?? new Dictionary<string, object> { { "error", e.Message } };
			}
			catch (Exception e)
			{
				status = 500;
				reply = new Dictionary<string, object> { { "error", e.Message } };
			}

			Console.WriteLine(request.HttpMethod + " /" + name + " " + status);
			byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
			response.StatusCode = status;
			response.ContentType = "application/json";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		// Static files: asset bundles list their assets' names (the art is absent); messages come from the state.
		private void AnswerStatic(string name, HttpListenerResponse response)
		{
			byte[] body = new byte[0];
			if (name.StartsWith("static/messages/"))
			{
				lock (State)
				{
					body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new Dictionary<string, object> { { "Message", State.Messages } }));
				}
				response.ContentType = "application/json";
			}
			else if (name.StartsWith("static/staticmodel/"))
			{
				lock (State)
				{
					body = MiscServices.StaticModelFile(State, name.Substring("static/staticmodel/".Length));
				}
				response.StatusCode = body != null ? 200 : 404;
				body = body ?? new byte[0];
				response.ContentType = "application/json";
			}
			else if (name.StartsWith("static/bundles/"))
			{
				body = Encoding.UTF8.GetBytes(BundleAssetNames(name.Substring(name.LastIndexOf('/') + 1)));
			}
			else
			{
				response.StatusCode = 404;
			}
			Console.WriteLine("GET /" + name + " " + response.StatusCode);
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		// A bundle's content: the ids of the static model's assets in it (SMAsset _bundle), one a line; the art itself is absent.
		private string BundleAssetNames(string bundleId)
		{
			StringBuilder names = new StringBuilder();
			foreach (JsonElement asset in State.StaticModel.All("SMAsset"))
			{
				JsonElement bundle;
				if (asset.TryGetProperty("_bundle", out bundle) && bundle.GetString() == bundleId)
				{
					names.Append(asset.GetProperty("_id").GetString()).Append('\n');
				}
			}
			return names.ToString();
		}

		private UserState SessionUser(HttpListenerRequest request)
		{
			Cookie cookie = request.Cookies[SESSION_COOKIE];
			UserState user;
			if (cookie != null && State.Sessions.TryGetValue(cookie.Value, out user))
			{
				return user;
			}
			return null;
		}

		// Form fields of a url-encoded or multipart body, by name, each value the JSON text the client sent.
		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			if (!request.HasEntityBody)
			{
				return fields;
			}
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			string contentType = request.ContentType ?? string.Empty;

			if (contentType.StartsWith("multipart/form-data"))
			{
				string boundary = "--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
				foreach (string part in body.Split(boundary))
				{
					int headerEnd = part.IndexOf("\r\n\r\n");
					Match fieldName = Regex.Match(part, "name=\"([^\"]*)\"");
					if (headerEnd < 0 || !fieldName.Success)
					{
						continue;
					}
					string value = part.Substring(headerEnd + 4);
					fields[fieldName.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
				}
			}
			else
			{
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int equals = pair.IndexOf('=');
					string key = equals < 0 ? pair : pair.Substring(0, equals);
					string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
					fields[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
				}
			}
			return fields;
		}
	}
}
