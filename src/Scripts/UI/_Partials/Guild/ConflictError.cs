// A conflict reported by the server: what it is, the localisation key of its message, whether to show that message and whether the request failed.
public class ConflictError
{
	public ConflictError(ConflictErrorType errorType, string messageKey, bool showError, bool fail)
	{
		this.ErrorType = errorType;
		this.MessageKey = messageKey;
		this.ShowError = showError;
		this.Fail = fail;
	}

	public ConflictErrorType ErrorType { get; private set; }

	public string MessageKey { get; private set; }

	public bool ShowError { get; private set; }

	public bool Fail { get; private set; }
}
