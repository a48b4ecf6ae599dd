/*
 * Runs the built program as a separate dotnet process in a new temporary folder that holds a
 * chosen appcfg.json, then checks what it prints.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EmptyDatabase
{
	//启动测试: 在新的工作目录中运行已生成的程序
	public class ProgramTests
	{
		static string Run (string json)
		{
			string dir = Directory.CreateTempSubdirectory ().FullName;
			File.WriteAllText (Path.Combine (dir, "appcfg.json"), json);
			ProcessStartInfo psi = new ProcessStartInfo ("dotnet", typeof (AppCfg).Assembly.Location) {
				WorkingDirectory = dir,
				RedirectStandardOutput = true,
			};
			using (Process p = Process.Start (psi)) {
				// Output is read to the end before WaitForExit, so a full pipe buffer cannot block
				// the child process.
				string output = p.StandardOutput.ReadToEnd ();
				p.WaitForExit ();
				Directory.Delete (dir, true);
				return output;
			}
		}

		[Fact]
		public void PrintsSettingsFromWorkingFolderOrDefaults ()
		{
			string output = Run ("{\"SqlDBIp\":\"db.local\",\"SqlDBPort\":3307,\"SqlDBUser\":\"app\",\"SqlDBPwd\":\"secret\",\"SqlDBName\":\"shop\"}");
			Assert.Equal ("SqlDBIp=db.local SqlDBPort=3307 SqlDBUser=app SqlDBName=shop", output.Trim ());

			// Broken JSON is expected to print the exception name first and then the default
			// settings.
			output = Run ("{ broken");
			Assert.Contains ("JsonReaderException", output);
			Assert.EndsWith ("SqlDBIp=127.0.0.1 SqlDBPort=3306 SqlDBUser=root SqlDBName=center", output.Trim ());
		}
	}
}
