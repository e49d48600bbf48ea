using System;
using System.Collections.Generic;

using BestHTTP.WebSocket;

using MiniJSON;

/// <summary>
/// Handles everything to do with connecting to the chat service and sending/receiving messages.
/// </summary>
public class ChatServiceManager {
	/// <summary>
	/// These three-letter codes go in the "cmd" field and must match the service's command names.
	/// </summary>
	public const string CMD_CS_AUTH				=	"aut";
	public const string CMD_CS_USER_JOINED		=	"joi";
	public const string CMD_CS_USER_HISTORY		=	"his";
	public const string CMD_CS_USER_LEFT		=	"lve";
	public const string CMD_CS_CHAT_MESSAGE		=	"msg";
	
	// the current index of messages sent, is used to match messages sent with the index returned by the service.
	private static int messageIndex = -1;

	/// <summary>
	/// Stores whether the chat service socket is connected.
	/// </summary>
	public static bool IsConnected {
		// This reads false before the first Connect, while the socket is still null.
		get { return socket == null ? false : socket.IsOpen; }
	}
	
	// the WebSocket object for sending and receiving data from the server.
	private static WebSocket socket;
	
	// callbacks for actions on the socket.
	private static Action connectCallback;
	private static Action errorCallback;
	private static Action<object> messageCallback;
	private static Action<ushort, string> closeCallback;

	/// <summary>
	/// Connects asynchronously to the chat service.
	/// </summary>
	/// <param name="connectCallback">Callback fired when the socket has been connected.</param>
	/// <param name="errorCallback">Callback fired when there was an error connecting to the socket or thereafter.</param>
	/// <param name="messageCallback">Callback fired when a message has been received from the server.</param>
	/// <param name="closeCallback">Callback fired when the socket is closed by the server.</param>
	/// <param name="guildId">The ID of the chat room to join.</param>
	public static void Connect( Action connectCallback, Action errorCallback, Action<object> messageCallback, Action<ushort, string> closeCallback, string guildId ) {
		LogUtils.Log( "ChatServiceManager.Connect", LogUtils.Categories.SERVICE );
		
		string url = AppModel.Instance.AdminModel.chatURL;
		// An open socket is closed before being replaced, so that only the new socket keeps a
		// connection and ping thread running.
		if( socket != null && socket.IsOpen ) {
			socket.Close();
		}
		
		// connect to the socket
		socket = new WebSocket( new Uri( url ) );
		
		// callbacks for web socket events
		socket.OnOpen				= OnOpen;
		socket.OnError				= OnError;
		socket.OnMessage			= OnMessage;
		socket.OnIncompleteFrame	= OnIncompleteFrame;
		socket.OnClosed				= OnClosed;

		// set up ping comms:
		socket.PingFrequency		= 10000;
		// PingFrequency is in milliseconds, so a ping goes out every 10 seconds while the socket
		// is open.
		socket.StartPingThread		= true;
		
		// store on the class for later access
		ChatServiceManager.connectCallback = connectCallback;
		ChatServiceManager.errorCallback = errorCallback;
		ChatServiceManager.messageCallback = messageCallback;
		ChatServiceManager.closeCallback = closeCallback;
			
		// connect
		socket.Open();
	}
	
	/// <summary>
	/// Disconnects the chat service socket.
	/// </summary>
	public static void Disconnect() {
		if( socket != null && socket.IsOpen ) {
			socket.Close();
		}
	}
	/// <summary>
	/// Called when the web socket closes.
	/// </summary>
	/// <param name="socket">The WebSocket object which called this</param>
	private static void OnClosed( WebSocket socket, UInt16 code, string reason ) {
		// The stored callbacks are called without null checks, so Connect must be given non-null
		// callbacks.
		closeCallback( code, reason );
		// stop pinging
		socket.StartPingThread = false;
		socket = null;
	}
	
	/// <summary>
	/// Called when the web socket connects.
	/// </summary>
	/// <param name="socket">The WebSocket object which called this</param>
	private static void OnOpen( WebSocket socket ) {
		connectCallback();
	}
	
	/// <summary>
	/// Called when the web socket throws an error message.
	/// </summary>
	/// <param name="socket">The WebSocket object which called this</param>
	/// <param name="e">The Exception that the WebSocket threw</param>
	private static void OnError( WebSocket socket, Exception e ) {
		errorCallback();
		socket = null;
	}

	/// <summary>
	/// Called when the service sends a message to the client.
	/// </summary>
	/// <param name="socket">The WebSocket object which called this.</param>
	/// <param name="message">A message string.</param>
	private static void OnMessage( WebSocket socket, string message ) {
		LogUtils.Log( string.Format( "ChatServiceManager.OnMessage :: Message received: {0}", message ), LogUtils.Categories.SERVICE );
		// The parsed value is passed on untyped, and the message callback must cast it to the
		// expected dictionary itself.
		var messageDict = Json.Deserialize( message );
		messageCallback( messageDict );
	}
	
	/// <summary>
	/// Called when the web socket receives an incomplete frame.
	/// </summary>
	/// <param name="socket">The WebSocket object which called this</param>
	private static void OnIncompleteFrame( WebSocket socket, BestHTTP.WebSocket.Frames.WebSocketFrameReader frame ) {
		// Only the frame length is logged, and the partial data is not kept.
		LogUtils.Log( string.Format( "ChatServiceManager.OnIncompleteFrame :: {0}", frame.Length ), LogUtils.Categories.SERVICE );
	}

	/// <summary>
	/// Sends a message to the server, using JSON. 
	/// </summary>
	/// <param name="message">The message object to turn into JSON.</param>
	private static void SendMessage( object message ) {
		// There is no connection check here. Before the first Connect the socket is null, so
		// callers must connect first.
		socket.Send( Json.Serialize( message ) );
	}

	/// <summary>
	/// Sends authorisation credentials to the chat service to enter the chat room.
	/// </summary>
	/// <param name="privateId">The private ID of the player, used to identify the player if they reconnect to the server.</param>
	/// <param name="authToken">An auth token signed with the private key to allow the client to access the server, and to verify with the back-end.</param>
	public static void SendAuthMessage( string privateId, string authToken ) {
		SendMessage( new Dictionary<string, object>() {
			{ "cmd", CMD_CS_AUTH },
			{ "privateId", privateId },
			{ "authToken", authToken }
		});
	}

	/// <summary>
	/// Sends a chat message to the server, using the specified string. Clients should not send anything apart from Unicode BMP codepoints.
	/// </summary>
	/// <param name="chatMessage">The message string to send.</param>
	/// <returns>The index of the sent message.</returns>
	public static int SendChatMessage( string chatMessage ) {
		// Incremented before sending, so the first message gets index 0 and the returned value
		// always equals the index that was sent. It is never reset, so indices keep rising across
		// reconnects.
		messageIndex++;
		SendMessage( new Dictionary<string, object>() {
			{ "cmd", CMD_CS_CHAT_MESSAGE },
			{ "chatMessage", chatMessage },
			{ "index", messageIndex }
		});
		return messageIndex;
	}
}
