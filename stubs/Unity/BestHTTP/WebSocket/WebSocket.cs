// BestHTTP 1.x WebSocket over ClientWebSocket: text messages in and out, events delivered on the main thread.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
	public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);

	public class WebSocket
	{
		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;
		public OnWebSocketIncompleteFrameDelegate OnIncompleteFrame;

		private readonly Uri uri;
		private readonly object sendLock = new object();
		private ClientWebSocket client;
		private Task sendChain = Task.CompletedTask;

		public WebSocket(Uri uri)
		{
			this.uri = uri;
			PingFrequency = 1000;
		}

		// Milliseconds between pings, used when StartPingThread is set before Open.
		public int PingFrequency { get; set; }
		public bool StartPingThread { get; set; }

		public bool IsOpen
		{
			get { return client != null && client.State == WebSocketState.Open; }
		}

		public void Open()
		{
			ClientWebSocket socket = new ClientWebSocket();
			socket.Options.Proxy = null;
			socket.Options.KeepAliveInterval = StartPingThread ? TimeSpan.FromMilliseconds(PingFrequency) : TimeSpan.Zero;
			client = socket;

			Task connect = Task.Run(() => socket.ConnectAsync(uri, CancellationToken.None));
			lock (sendLock)
			{
				sendChain = connect.ContinueWith(t => { });
			}
			Task.Run(() => Receive(socket, connect));
		}

		public void Close()
		{
			ClientWebSocket socket = client;
			if (socket == null)
			{
				return;
			}
			Chain(() => socket.State == WebSocketState.Open ? socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None) : Task.CompletedTask);
		}

		public void Send(string message)
		{
			ClientWebSocket socket = client;
			if (socket == null)
			{
				return;
			}
			byte[] data = Encoding.UTF8.GetBytes(message);
			Chain(() => socket.State == WebSocketState.Open ? socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None) : Task.CompletedTask);
		}

		// Outgoing frames go one at a time, in call order, after the connection is made.
		private void Chain(Func<Task> step)
		{
			lock (sendLock)
			{
				sendChain = After(sendChain, step);
			}
		}

		private static async Task After(Task previous, Func<Task> step)
		{
			await previous;
			try
			{
				await step();
			}
			catch (Exception)
			{
				// A broken connection is reported by the receiving side.
			}
		}

		// Reads until the connection closes: whole text messages go to OnMessage, unfinished pieces to OnIncompleteFrame.
		private async Task Receive(ClientWebSocket socket, Task connect)
		{
			try
			{
				await connect;
				MainThreadQueue.Post(() =>
				{
					if (OnOpen != null)
					{
						OnOpen(this);
					}
				});

				byte[] buffer = new byte[16384];
				MemoryStream message = new MemoryStream();
				while (true)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						if (socket.State == WebSocketState.CloseReceived)
						{
							await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						}
						UInt16 code = (UInt16)(result.CloseStatus ?? WebSocketCloseStatus.Empty);
						string reason = result.CloseStatusDescription ?? string.Empty;
						MainThreadQueue.Post(() =>
						{
							if (OnClosed != null)
							{
								OnClosed(this, code, reason);
							}
						});
						return;
					}

					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
					{
						// Each unfinished piece is reported and also kept, so the whole message
						// still reaches OnMessage. BestHTTP does not reassemble pieces when an
						// OnIncompleteFrame handler is set.
						WebSocketFrameReader frame = new WebSocketFrameReader((UInt64)result.Count);
						MainThreadQueue.Post(() =>
						{
							if (OnIncompleteFrame != null)
							{
								OnIncompleteFrame(this, frame);
							}
						});
						continue;
					}

					// Binary messages are read and then dropped without any event, where BestHTTP
					// passes them to OnBinary.
					if (result.MessageType == WebSocketMessageType.Text)
					{
						string text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
						MainThreadQueue.Post(() =>
						{
							if (OnMessage != null)
							{
								OnMessage(this, text);
							}
						});
					}
					message.SetLength(0);
				}
			}
			catch (Exception e)
			{
				MainThreadQueue.Post(() =>
				{
					if (OnError != null)
					{
						OnError(this, e);
					}
				});
			}
		}
	}
}
