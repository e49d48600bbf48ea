using MiniJSON;

/// <summary>
/// Represents a response to a ServiceRequest from the server.
/// </summary>
public class ServiceResponse : IServiceResponse {
}
