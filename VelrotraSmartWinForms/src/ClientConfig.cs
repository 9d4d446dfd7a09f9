using System.IO;
using System.Xml.Serialization;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Настройки клиента: параметры подключения к серверу, хранимые в профиле пользователя
	/// </summary>
	static class ClientConfig
	{
		private const string c_ConfFileName = "ClientConfig.xml";

		private static ConnectParams? p_ConnParams;

		private static string ConfFileName
		{
			get { return Path.Combine(AppPaths.AppDataPath, c_ConfFileName); }
		}

		/// <summary>
		/// Параметры подключения; читаются из файла при первом обращении, а без файла берутся по
		/// умолчанию. Пароль хранится только в виде хеша.
		/// </summary>
		public static ConnectParams ConnParams
		{
			get
			{
				if (p_ConnParams == null)
				{
					if (File.Exists(ConfFileName))
					{
						using (FileStream stream = File.OpenRead(ConfFileName))
						{
							p_ConnParams = (ConnectParams)new XmlSerializer(typeof(ConnectParams)).Deserialize(stream);
						}
					}
					else
					{
						p_ConnParams = new ConnectParams("", "", "", 80, false, new ProxySettings(true));
					}
				}
				return p_ConnParams.Value;
			}
			set
			{
				p_ConnParams = value;
			}
		}

		/// <summary>
		/// Сохранить настройки в файл
		/// </summary>
		public static void SaveConf()
		{
			Directory.CreateDirectory(AppPaths.AppDataPath);
			using (FileStream stream = File.Create(ConfFileName))
			{
				new XmlSerializer(typeof(ConnectParams)).Serialize(stream, ConnParams);
			}
		}
	}
}
