/// <summary>
/// A request sent to the server (first argument of every service callback).
/// </summary>
public interface IServiceRequest
{
}
