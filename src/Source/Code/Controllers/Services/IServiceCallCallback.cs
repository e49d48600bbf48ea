/// <summary>
/// A service call in flight: sends (and re-sends) the request and hands the reply to the caller's callback.
/// </summary>
public interface IServiceCallCallback
{
	string ServiceName { get; }

	float LastRetryTime { get; set; }

	void Send();

	void DoCallback(IServiceRequest serviceRequest, IServiceResponse response, object data);

	void RemoveHeader(string name);

	void AddHeader(string name, string value);
}
