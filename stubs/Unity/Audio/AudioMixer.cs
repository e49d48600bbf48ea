// Stand-in for Unity's AudioMixer asset: exposed float parameters set and read back by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		internal AudioMixer()
		{
		}

		public bool SetFloat(string name, float value)
		{
			this.parameters[name] = value;
			return true;
		}

		/// False, with 0, for a parameter never set.
		public bool GetFloat(string name, out float value)
		{
			return this.parameters.TryGetValue(name, out value);
		}
	}
}
