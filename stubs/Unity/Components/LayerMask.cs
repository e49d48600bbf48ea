// Stand-in for Unity's LayerMask: layer numbers by name, from Unity's built-in layers and the game's project layers.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own layers (the project settings that name them are absent), from 8 up.
		private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "TransparentFX", 1 },
			{ "Ignore Raycast", 2 },
			{ "Water", 4 },
			{ "UI", 5 },
			{ "3D", 8 },
			{ "3D Props", 9 },
			{ "Victory3D", 10 },
			{ "DailyReward3D", 11 }
		};

		/// -1 for a name no layer has.
		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
