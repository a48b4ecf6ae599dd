using Newtonsoft.Json;

namespace EmptyDatabase
{
	//JSON转换
	public class JsonHelper
	{
		/// <summary>
		/// JSON字符串转换为对象; 非公有的无参构造函数也可使用, 格式错误时抛出异常
		/// </summary>
		public static T FromJson<T> (string json)
		{
			return JsonConvert.DeserializeObject<T> (json);
		}
	}
}
