/*
 * Keeps one shared PersistentModel in a static field and stores it as a binary file under Unity's
 * persistent data path. Init loads that file; if there is none, Clear builds a fresh model,
 * initialises it and writes it out at once. Save overwrites the file with the current field.
 * Delete only removes the file and leaves the in-memory model as it is.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

public class PersistentModelManager
	{
		public const string PERSISTENT_MODEL_PATH = "persistentModel.dat";

		public static PersistentModel persistentModel;

		public PersistentModelManager ()
		{
		}

		public static void Init ()
		{
			Load ();
		}

		private static void Load ()
		{
			string filePath = string.Format ("{0}/{1}", Application.persistentDataPath, PERSISTENT_MODEL_PATH);
			
			if (File.Exists (filePath)) {
				BinaryFormatter bFormatter = new BinaryFormatter ();
				FileStream file = File.Open (filePath, FileMode.Open);
				
				persistentModel = (PersistentModel)bFormatter.Deserialize (file);
				// Init runs after deserializing as well as after construction, so both the load
				// path and the clear path prepare the model the same way.
				persistentModel.Init ();
				
				file.Close ();
			} else {
				Clear ();
			}
		}

		public static void Save ()
		{
			BinaryFormatter bFormatter = new BinaryFormatter ();
			// FileMode.Create truncates any existing file, so each save replaces the whole
			// previous contents.
			FileStream file = File.Open (string.Format ("{0}/{1}", Application.persistentDataPath, PERSISTENT_MODEL_PATH), FileMode.Create);
			
			bFormatter.Serialize (file, persistentModel);
			
			file.Close ();
		}

		public static void Clear ()
		{
			persistentModel = new PersistentModel ();
			persistentModel.Init ();
			
			Save ();
		}
		
		/// <summary>
		/// A later Save writes the still-loaded model back to disk.
		/// </summary>
		public static void Delete ()
		{
			string filePath = string.Format ("{0}/{1}", Application.persistentDataPath, PERSISTENT_MODEL_PATH);
			
			if (File.Exists (filePath)) {
				File.Delete (filePath);
			}
		}

	}
