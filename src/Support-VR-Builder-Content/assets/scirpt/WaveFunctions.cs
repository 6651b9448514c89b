/*
 * Static helpers write wave objects to indented JSON files and read them back, in an older and a
 * current format. They also build paths under the streaming assets folder from the DLC name in
 * LevelName.Instance and a level number. The load methods return null when the file does not
 * exist.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;


public class WaveFunctions : MonoBehaviour
{
	public static void DeleteFile(string _path)
	{
		File.Delete(_path);
	}

	public static void SaveJsonOld(WaveOld _waveClass, string _path)
	{
		string json;
		// Ignoring reference loops lets objects that point back to each other serialize without
		// throwing; the looping reference is skipped.
		json = JsonConvert.SerializeObject(_waveClass, Formatting.Indented, new JsonSerializerSettings
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		});
		File.WriteAllText(_path, json);
	}

	public static WaveOld LoadJsonOld(string _path)
	{
		Debug.Log("load wave file");
		if (File.Exists(_path))
		{
			StreamReader reader = new StreamReader(_path);
			string serializedWaveClass = reader.ReadToEnd();
			reader.Close();
			return JsonConvert.DeserializeObject<WaveOld>(serializedWaveClass);
		}
		else return null;
	}

	public static void SaveJson(Wave _waveClass, string _path)
	{
		string json;
		json = JsonConvert.SerializeObject(_waveClass, Formatting.Indented, new JsonSerializerSettings
		{
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		});
		File.WriteAllText(_path, json);
	}

	public static Wave LoadJson(string _path)
	{
		if (File.Exists(_path))
		{
			StreamReader reader = new StreamReader(_path);
			string serializedWaveClass = reader.ReadToEnd();
			reader.Close(); 
			return JsonConvert.DeserializeObject<Wave>(serializedWaveClass);
		}
		else return null;
	}

	public static string BuildSaveLoadPath(string _name, string _levelNumber, string _fileExt)
	{
		string filePath = string.Empty;
		// Example: name "w1", level "3" and extension ".json" give
		// streamingAssets/DLC/<dlcName>/Levels/3/waves/w1.json. The extension is appended as
		// given, so it must include its own dot.
		filePath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), _levelNumber), "waves"), _name + _fileExt);
		return filePath;
	}

	public static string BuildWaveFolderPath(string _levelNumber)
	{
		// This is the same folder that BuildSaveLoadPath places wave files in, without the file
		// name.
		string folderPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(Path.Combine(Application.streamingAssetsPath, "DLC"), LevelName.Instance.dlcName), "Levels"), _levelNumber), "waves");
		return folderPath;
	}
}
