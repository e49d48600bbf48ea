/// <summary>
/// Carries a failed service call's request, service name and status code, all fixed when
/// constructed.
/// </summary>
public class ServiceError
{
	public ServiceError(IServiceRequest serviceRequest, string serviceName, int statusCode)
	{
		ServiceRequest = serviceRequest;
		ServiceName = serviceName;
		StatusCode = statusCode;
	}

	public IServiceRequest ServiceRequest { get; private set; }
	public string ServiceName { get; private set; }
	public int StatusCode { get; private set; }
}
