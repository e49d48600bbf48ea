// BestHTTP 1.x response: the status code and body text of a finished request.
namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, string dataAsText)
		{
			StatusCode = statusCode;
			DataAsText = dataAsText;
		}

		public int StatusCode { get; private set; }
		public string DataAsText { get; private set; }
	}
}
