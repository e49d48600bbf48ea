/// <summary>
/// The server's response to an IServiceRequest (second argument of every service callback).
/// </summary>
public interface IServiceResponse
{
}
