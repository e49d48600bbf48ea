/*
 * Pairs one BestHTTP request with its service name, a completion callback and retry bookkeeping;
 * header changes and Send go straight to that request, and DoCallback passes the caller's custom
 * data back as the fourth argument.
 */
using System;
using BestHTTP;

/// <summary>
/// BestHTTP service call callback.
/// </summary>
public class BestHTTPServiceCallCallback : IServiceCallCallback
{
	private Action<IServiceRequest, IServiceResponse, object, object> callback;
	private object customData;
	private HTTPRequest request;

	public BestHTTPServiceCallCallback(Action<IServiceRequest, IServiceResponse, object, object> callback, HTTPRequest request, string serviceName, object customData)
	{
		this.callback = callback;
		this.request = request;
		this.customData = customData;
		
		// The URI is plain concatenation, so serviceName must supply any separator that serverURI
		// lacks.
		ServiceUri = ServiceManager.serverURI + serviceName;
		ServiceName = serviceName;
		RetryCount = 0;
		LastRetryTime = 0;
	}
	
	public String ServiceName { get; private set; }	
	public String ServiceUri { get; private set; }
	/// <summary>
	/// Only IncrementRetryCount and ResetRetryCount change the count, while callers set
	/// LastRetryTime themselves.
	/// </summary>
	public int RetryCount { get; private set; }
	public float LastRetryTime { get; set; }
	
	public void DoCallback(IServiceRequest serviceRequest, IServiceResponse response, object data)
	{
		// With no callback, DoCallback does nothing.
		if (callback != null)
		{
			callback(serviceRequest, response, data, customData);
		}
	}
	
	public void Send()
	{
		request.Send();
	}

	public void RemoveHeader(string name)
	{
		request.RemoveHeader(name);
	}

	public void AddHeader(string name, string value)
	{
		request.AddHeader(name, value);
	}
	
	public void IncrementRetryCount()
	{
		RetryCount++;
	}
	
	public void ResetRetryCount()
	{
		RetryCount = 0;
	}
}
