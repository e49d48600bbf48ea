// Stand-in for Unity's CrashReport: the reports of earlier crashes of the player, kept in a folder under the persistent data path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class CrashReport
	{
		private readonly string file;

		private CrashReport(string file)
		{
			this.file = file;
			this.text = File.ReadAllText(file);
			this.time = File.GetLastWriteTime(file);
		}

		public string text { get; private set; }
		public DateTime time { get; private set; }

		/// Each file of the CrashReports folder under Application.persistentDataPath is one report.
		public static CrashReport[] reports
		{
			get
			{
				List<CrashReport> found = new List<CrashReport>();
				string folder = Path.Combine(Application.persistentDataPath, "CrashReports");
				if (Directory.Exists(folder))
				{
					foreach (string file in Directory.GetFiles(folder))
					{
						found.Add(new CrashReport(file));
					}
				}
				return found.ToArray();
			}
		}

		public void Remove()
		{
			File.Delete(this.file);
		}
	}
}
