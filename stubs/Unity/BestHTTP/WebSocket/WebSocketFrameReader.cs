// BestHTTP 1.x frame handed to OnIncompleteFrame: a piece of a message that has not ended yet.
using System;

namespace BestHTTP.WebSocket.Frames
{
	public class WebSocketFrameReader
	{
		internal WebSocketFrameReader(UInt64 length)
		{
			Length = length;
		}

		public UInt64 Length { get; private set; }
	}
}
