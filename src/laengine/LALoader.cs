using System.IO;
using Newtonsoft.Json.Linq;

namespace LAEngine
{
	/// <summary>JSON-файл, читаемый и записываемый по путям JSONPath</summary>
	public class LALoader
	{
		internal string path;
		internal JToken data;

		public LALoader(string path)
		{
			this.path=path;
			data=JToken.Parse(File.ReadAllText(path));
		}

		public T GetValue<T>(string path)
		{
			return data.SelectToken(path).ToObject<T>();
		}

		public void SetValue<T>(string path, T value)
		{
			data.SelectToken(path).Replace(JToken.FromObject(value));
		}

		/// <summary>Записывает данные в тот же файл</summary>
		public void SaveFile()
		{
			File.WriteAllText(path,data.ToString());
		}
	}
}
