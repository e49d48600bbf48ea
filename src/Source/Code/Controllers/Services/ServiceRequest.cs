using MiniJSON;

/// <summary>
/// Represents a request sent to the server.
/// </summary>
public class ServiceRequest : IServiceRequest {
}
