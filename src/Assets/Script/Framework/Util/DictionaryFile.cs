/*
 * Keeps string values in memory, loaded once at construction from the first line of a JSON file
 * and saved only by Write. Typed setters store invariant-culture text, and typed getters parse it
 * back. Set changes memory alone unless flush is true, and Remove never writes. With a sign file,
 * Read loads the JSON only if the sign line equals the MD5 of the JSON plus the salt; Write
 * rewrites both files together so they stay matched.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Assets.Script.Framework.Util
{
	/// <summary>
	/// String-valued store kept as JSON in persistentDataPath/fileName. With a sign file name, the
	/// sign file holds the MD5 of the JSON plus the salt, and a file that does not match it is not
	/// read back, so the store starts empty.
	/// </summary>
	public class DictionaryFile
	{
		private readonly string _path;
		private readonly string _signPath;
		private readonly string _salt;
		private Dictionary<string, string> _values = new Dictionary<string, string>();

		public DictionaryFile(string fileName, string signFileName, string salt)
		{
			_path = Application.persistentDataPath + "/" + fileName;
			// A null or empty sign file name turns signing off for both reading and writing.
			_signPath = string.IsNullOrEmpty(signFileName) ? null : Application.persistentDataPath + "/" + signFileName;
			// A null salt is treated as an empty one.
			_salt = salt ?? string.Empty;
			Read();
		}

		private void Read()
		{
			LocalFileReader reader = new LocalFileReader(_path);
			string json = reader.ReadLine();
			reader.Close();
			// A missing or empty file leaves the store empty.
			if (string.IsNullOrEmpty(json))
			{
				return;
			}

			if (_signPath != null)
			{
				LocalFileReader signReader = new LocalFileReader(_signPath);
				string sign = signReader.ReadLine();
				signReader.Close();
				if (sign != MD5Tool.CalculateMD5Hash(json + _salt))
				{
					Debug.LogWarning("[DictionaryFile] " + _path + " does not match its signature, it is not read.");
					return;
				}
			}

			// Replaces the initial empty dictionary with everything that was read.
			_values = Json.Deserialize<Dictionary<string, string>>(json);
		}

		public void Write()
		{
			string json = Json.Serialize(_values);
			LocalFileWriter writer = new LocalFileWriter(_path);
			writer.WriteLine(json);
			writer.Close();

			if (_signPath != null)
			{
				LocalFileWriter signWriter = new LocalFileWriter(_signPath);
				signWriter.WriteLine(MD5Tool.CalculateMD5Hash(json + _salt));
				signWriter.Close();
			}
		}

		public bool HasKey(string key)
		{
			return _values.ContainsKey(key);
		}

		public void Remove(string key)
		{
			_values.Remove(key);
		}

		private void Set(string key, string val, bool flush)
		{
			_values[key] = val;
			if (flush)
			{
				Write();
			}
		}

		public void SetString(string key, string val, bool flush = false)
		{
			Set(key, val, flush);
		}

		public void SetInt(string key, int val, bool flush = false)
		{
			Set(key, val.ToString(CultureInfo.InvariantCulture), flush);
		}

		public void SetLong(string key, long val, bool flush = false)
		{
			Set(key, val.ToString(CultureInfo.InvariantCulture), flush);
		}

		public void SetFloat(string key, float val, bool flush = false)
		{
			// The "R" format round-trips, so GetFloat returns the same float.
			Set(key, val.ToString("R", CultureInfo.InvariantCulture), flush);
		}

		public void SetBool(string key, bool val, bool flush = false)
		{
			// Stored as "True" or "False", which bool.Parse reads back.
			Set(key, val.ToString(), flush);
		}

		public string GetString(string key, string def)
		{
			string val;
			return _values.TryGetValue(key, out val) ? val : def;
		}

		public int GetInt(string key, int def)
		{
			// A stored text that does not parse as the requested type makes the getter throw
			// rather than return def.
			return HasKey(key) ? int.Parse(_values[key], CultureInfo.InvariantCulture) : def;
		}

		public long GetLong(string key, long def)
		{
			return HasKey(key) ? long.Parse(_values[key], CultureInfo.InvariantCulture) : def;
		}

		public float GetFloat(string key, float def)
		{
			return HasKey(key) ? float.Parse(_values[key], CultureInfo.InvariantCulture) : def;
		}

		public bool GetBool(string key, bool def)
		{
			return HasKey(key) ? bool.Parse(_values[key]) : def;
		}
	}
}
