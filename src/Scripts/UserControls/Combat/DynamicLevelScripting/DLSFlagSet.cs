/// <summary>
/// A flag a DLS action sets, with its value, once the action has run.
/// </summary>
public class DLSFlagSet
{
	private string flagName;
	private object value;

	public DLSFlagSet(string flagName, object value)
	{
		this.flagName = flagName;
		this.value = value;
	}

	public void Set()
	{
		LogUtils.Log(string.Format("DLSFlagSet.Set :: Setting flag: {0} = {1}", this.flagName, this.value), LogUtils.Categories.DLS);
		DLSManager.SetFlag(this.flagName, this.value);
	}
}
