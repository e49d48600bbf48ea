/// <summary>
/// Maps a machine id to MachineType: only exactly "basic" gives BASIC, and any other id, null
/// included, gives PREMIUM.
/// </summary>
public class MachineTypeUtils {

	public const string BASIC_ID = "basic";
	public const string PREMIUM_ID = "premium";

	public MachineTypeUtils () {
	}

	public MachineType GetFromId (string machineId) {
		if (machineId == BASIC_ID) {
			return MachineType.BASIC;
		}
		return MachineType.PREMIUM;
	}
}
