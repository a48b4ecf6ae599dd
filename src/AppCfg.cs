/*
 * Loads database connection settings once into the shared Instance from the JSON file named below.
 * If reading or parsing throws, it prints the exception and uses the private constructor's
 * defaults instead.
 */
using System;
using NLog;

namespace EmptyDatabase
{
	//应用程序配置
	public class AppCfg
	{
		public static string AppPath {
			get;
		}

		public static AppCfg Instance {
			get;
			set;
		}

		public string SqlDBIp {
			get;
			set;
		}

		public int SqlDBPort {
			get;
			set;
		}

		public string SqlDBUser {
			get;
			set;
		}

		public string SqlDBPwd {
			get;
			set;
		}

		public string SqlDBName {
			get;
			set;
		}

		private AppCfg ()
		{
			this.SqlDBIp = "127.0.0.1";
			this.SqlDBPort = 3306;
			this.SqlDBUser = "root";
			this.SqlDBPwd = "root";
			this.SqlDBName = "center";
		}

		static AppCfg ()
		{
			AppPath = AppDomain.CurrentDomain.BaseDirectory;

			try {

				String json = IoHelper.ReadFile (cfgFileName, System.Text.Encoding.UTF8);
				Instance = JsonHelper.FromJson<AppCfg> (json);

			} catch (Exception ex) {
				Console.WriteLine (ex);
				Instance = new AppCfg ();
			}
		}

		/// <summary>
		/// Static field initializers run before the static constructor body, so this name is
		/// already set when the constructor reads it.
		/// </summary>
		private static string cfgFileName = "appcfg.json";
	}
}
