// BestHTTP 1.x enums: request methods, request states and form encodings.
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post
	}

	public enum HTTPRequestStates
	{
		Initial,
		Queued,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut
	}
}

namespace BestHTTP.Forms
{
	public enum HTTPFormUsage
	{
		Automatic,
		UrlEncoded
	}
}
