/*
 * Wraps File.ReadAllText so callers read a whole text file in a chosen encoding.
 */
using System.IO;
using System.Text;

namespace EmptyDatabase
{
	//文件读写
	public class IoHelper
	{
		/// <summary>
		/// 按指定编码读取文件全部内容; 文件不存在时抛出异常
		/// </summary>
		public static string ReadFile (string fileName, Encoding encoding)
		{
			return File.ReadAllText (fileName, encoding);
		}
	}
}
