/*
 * Prints the database host, port, user and name from the shared AppCfg.Instance on one line.
 */
using System;

namespace EmptyDatabase
{
	//程序入口
	public class Program
	{
		/// <summary>
		/// 读取配置并在一行中输出数据库设置(不含密码)
		/// </summary>
		static void Main (string [] args)
		{
			AppCfg cfg = AppCfg.Instance;
			Console.WriteLine ("SqlDBIp={0} SqlDBPort={1} SqlDBUser={2} SqlDBName={3}", cfg.SqlDBIp, cfg.SqlDBPort, cfg.SqlDBUser, cfg.SqlDBName);
		}
	}
}
