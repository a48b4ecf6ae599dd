/*
 * Stateless static helpers for packing structs into bytes, Unix timestamps, reflection-built
 * DataSets, bit flags, simple text slicing and hex output. Every struct packer follows the same
 * path: it marshals each struct into a temporary unmanaged buffer with StructureToPtr, copies that
 * buffer into a managed array at the next offset, and then frees it. The result is the structs'
 * marshalled layouts placed back to back. Byte2Struct reverses this by copying the bytes into one
 * unmanaged block and reading consecutive T values out of it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Drawing;

namespace EmptyDatabase
{
	//转换类（结构体转换为字节数组, 时间戳转换等)
	public class ConvertHelper
	{
		/// <summary>
		/// 结构体转换为字节数组
		/// </summary>
		/// <param name="structObj">要转换的结构体</param>
		/// <returns>转换后的byte数组</returns>
		public static byte [] StructToBytes<T> (T structObj) where T : struct
		{
			//得到结构体的大小
			int size = Marshal.SizeOf (structObj);
			//创建byte数组
			byte [] bytes = new byte [size];
			//分配结构体大小的内存空间
			IntPtr structPtr = Marshal.AllocHGlobal (size);
			//将结构体拷到分配好的内存空间
			Marshal.StructureToPtr (structObj, structPtr, false);
			//从内存空间拷到byte数组
			Marshal.Copy (structPtr, bytes, 0, size);
			//释放内存空间
			Marshal.FreeHGlobal (structPtr);
			//返回byte数组
			return bytes;
		}

		/// <summary>
		/// 结构体转换为字节数组
		/// </summary>
		/// <param name="structObj1">要转换的第一个结构体</param>
		/// <param name="structObj2">要转换的第二个结构体</param>
		/// <returns>转换后的byte数组</returns>
		public static byte [] StructToBytes (object structObj1, object structObj2)
		{
			//创建byte数组、
			int size = Marshal.SizeOf (structObj1) + Marshal.SizeOf (structObj2);
			// The first struct's marshalled bytes go at offset 0 and the second's at
			// SizeOf(structObj1). For example, an 8-byte struct and a 4-byte struct give 12 bytes,
			// with the second starting at index 8.
			byte [] sendData = new byte [size];
			//分配结构体大小的内存空间
			IntPtr structPtr1 = Marshal.AllocHGlobal (Marshal.SizeOf (structObj1));
			IntPtr structPtr2 = Marshal.AllocHGlobal (Marshal.SizeOf (structObj2));
			//将结构体拷到分配好的内存空间
			Marshal.StructureToPtr (structObj1, structPtr1, false);
			Marshal.StructureToPtr (structObj2, structPtr2, false);
			//从内存空间拷到byte数组
			Marshal.Copy (structPtr1, sendData, 0, Marshal.SizeOf (structObj1));
			Marshal.Copy (structPtr2, sendData, Marshal.SizeOf (structObj1), Marshal.SizeOf (structObj2));
			//释放内存空间
			Marshal.FreeHGlobal (structPtr1);
			Marshal.FreeHGlobal (structPtr2);

			return sendData;
		}

		/// <summary>
		/// 结构体转换为字节数组
		/// </summary>
		/// <param name="listObj">要转换的结构体列表</param>
		/// <returns>转换后的byte数组</returns>
		public static byte [] StructToBytes<T> (List<T> listObj) where T : struct
		{
			// Every element occupies the marshalled size of T, and element i lands at
			// i*structSize. An empty list yields an empty array.
			int structSize = Marshal.SizeOf (typeof (T));
			int listCount = listObj.Count;
			//创建byte数组
			byte [] bytes = new byte [listCount * structSize];
			for (int i = 0; i < listCount; i++) {
				T obj = listObj [i];
				// Each element is staged through its own unmanaged buffer, which is freed before
				// the next iteration.
				IntPtr structPtr = Marshal.AllocHGlobal (structSize);
				Marshal.StructureToPtr (obj, structPtr, false);
				Marshal.Copy (structPtr, bytes, i * structSize, structSize);
				Marshal.FreeHGlobal (structPtr);
			}

			return bytes;
		}

		/// <summary>
		/// 结构体转换为字节数组
		/// </summary>
		/// <param name="listStruct">要转换的结构体集合</param>
		/// <returns>转换后的byte数组</returns>
		public static byte [] StructToBytes (List<object> listStruct)
		{
			// The first pass records each struct's size and its starting offset, which is the
			// running total before it, so the second pass can copy to fixed positions. For
			// example, sizes 4, 8 and 2 give offsets 0, 4 and 12 and a totalSize of 14.
			int totalSize = 0;
			List<int []> structSize = new List<int []> ();
			foreach (var s in listStruct) {
				int size = Marshal.SizeOf (s);
				structSize.Add (new int [] { size, totalSize });
				totalSize += size;
			}

			//创建byte数组
			byte [] bytes = new byte [totalSize];
			// index walks structSize in step with the foreach, because both passes enumerate
			// listStruct in the same order.
			int index = 0;
			foreach (var s in listStruct) {
				int size = structSize [index] [0];
				int offset = structSize [index] [1];
				IntPtr structPtr = Marshal.AllocHGlobal (size);
				Marshal.StructureToPtr (s, structPtr, false);
				Marshal.Copy (structPtr, bytes, offset, size);
				Marshal.FreeHGlobal (structPtr);
				index++;
			}

			return bytes;
		}

		/// <summary>
		/// 结构体转换为字节数组
		/// </summary>
		/// <param name="structObj1">要转换的第一个结构体</param>
		/// <param name="structObj2">要转换的第二个结构体</param>
		/// <returns>转换后的byte数组</returns>
		public static byte [] StructToBytes2 (object structObj1, object structObj2)
		{
			//创建byte数组、
			int size = Marshal.SizeOf (structObj1) + Marshal.SizeOf (structObj2);
			// Uses the same layout as the two-argument StructToBytes: the first struct, then the
			// second, back to back.
			byte [] sendData = new byte [size];
			//分配结构体大小的内存空间
			IntPtr structPtr1 = Marshal.AllocHGlobal (Marshal.SizeOf (structObj1));
			IntPtr structPtr2 = Marshal.AllocHGlobal (Marshal.SizeOf (structObj2));
			//将结构体拷到分配好的内存空间
			Marshal.StructureToPtr (structObj1, structPtr1, false);
			Marshal.StructureToPtr (structObj2, structPtr2, false);
			//从内存空间拷到byte数组
			Marshal.Copy (structPtr1, sendData, 0, Marshal.SizeOf (structObj1));
			Marshal.Copy (structPtr2, sendData, Marshal.SizeOf (structObj1), Marshal.SizeOf (structObj2));
			//释放内存空间
			Marshal.FreeHGlobal (structPtr1);
			Marshal.FreeHGlobal (structPtr2);
			return sendData;
		}

		/// <summary>
		/// 结构体转换为字节数组
		/// </summary>
		/// <param name="structObj1">要转换的第一个结构体</param>
		/// <param name="structObj2">要转换的第二个结构体</param>
		/// <param name="structObj3">要转换的原始数据IntPtr</param>
		/// <param name="nSize">要转换的原始数据大小</param>
		/// <returns>转换后的byte数组</returns>
		public static byte [] StructToBytes3 (object structObj1, object structObj2, IntPtr structObj3, int nSize)
		{
			//创建byte数组、
			int size = Marshal.SizeOf (structObj1) + Marshal.SizeOf (structObj2) + nSize;
			// The third part is raw memory: nSize bytes are read from structObj3 after both
			// structs. For example, structs of 6 and 10 bytes with nSize 20 give 36 bytes, and the
			// raw data starts at 16. Only the two staging buffers are freed, so the caller keeps
			// ownership of structObj3.
			byte [] sendData = new byte [size];
			//分配结构体大小的内存空间
			IntPtr structPtr1 = Marshal.AllocHGlobal (Marshal.SizeOf (structObj1));
			IntPtr structPtr2 = Marshal.AllocHGlobal (Marshal.SizeOf (structObj2));
			//将结构体拷到分配好的内存空间
			Marshal.StructureToPtr (structObj1, structPtr1, false);
			Marshal.StructureToPtr (structObj2, structPtr2, false);
			//从内存空间拷到byte数组
			Marshal.Copy (structPtr1, sendData, 0, Marshal.SizeOf (structObj1));
			Marshal.Copy (structPtr2, sendData, Marshal.SizeOf (structObj1), Marshal.SizeOf (structObj2));
			Marshal.Copy (structObj3, sendData, Marshal.SizeOf (structObj1) + Marshal.SizeOf (structObj2), nSize);
			//释放内存空间
			Marshal.FreeHGlobal (structPtr1);
			Marshal.FreeHGlobal (structPtr2);
			return sendData;
		}

		/// <summary>
		/// 字节数组转换为结构体
		/// </summary>
		/// <typeparam name="T">目标结构体类型</typeparam>
		/// <param name="arr">包含结构体信息的字节数组</param>
		/// <returns>结构体</returns>
		public static List<T> Byte2Struct<T> (byte [] arr)
		{
			List<T> objectList = new List<T> ();
			int arrLen = arr.Length;
			//分配结构体大小的内存空间 
			IntPtr structPtr = Marshal.AllocHGlobal (arrLen);
			// startPtr keeps the allocated address because structPtr advances in the loop, and
			// FreeHGlobal must receive the original pointer.
			IntPtr startPtr = structPtr;
			//将byte数组拷到分配好的内存空间 
			Marshal.Copy (arr, 0, structPtr, arrLen);
			int size = Marshal.SizeOf (typeof (T));
			// Reads whole structs only, and trailing bytes shorter than one T are ignored. For
			// example, 10 bytes with a 4-byte T give 2 items and leave 2 bytes unread.
			while (arrLen >= size) {
				//将内存空间转换为目标结构体 
				T obj = (T)Marshal.PtrToStructure (structPtr, typeof (T));
				//内存空间+size
				PtrMoveSize (ref structPtr, size);
				//剩余数据大小-size
				arrLen -= size;
				objectList.Add (obj);
			}

			//释放内存空间
			Marshal.FreeHGlobal (startPtr);
			return objectList;
		}

		public static void PtrMoveSize (ref IntPtr pData, int nLength)
		{
			// Adds nLength to the address using 64-bit arithmetic when IntPtr.Size is 8 and 32-bit
			// arithmetic otherwise.
			pData = System.IntPtr.Size == 8 ? new IntPtr (pData.ToInt64 () + nLength) : new IntPtr (pData.ToInt32 () + nLength);
		}

		public static IntPtr StructToIntPtr (object obj1)
		{
			int size = Marshal.SizeOf (obj1);
			// The buffer is not freed here, so the caller owns it and releases it with
			// Marshal.FreeHGlobal when done.
			IntPtr structPtr1 = Marshal.AllocHGlobal (size);
			//将结构体拷到分配好的内存空间
			Marshal.StructureToPtr (obj1, structPtr1, false);
			return structPtr1;
		}

		/// <summary>
		/// 返回Unix时间戳
		/// </summary>
		public static uint GetTimeStamp (DateTime dateTime)
		{
			// The start point is the Unix epoch expressed in local time, so a local DateTime minus
			// it gives the seconds elapsed. Convert.ToUInt32 rounds away the fractional seconds
			// and throws OverflowException for negative values or values beyond the uint range.
			DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
			return Convert.ToUInt32 ((dateTime - dtStart).TotalSeconds);
		}

		/// <summary>
		/// Unix时间戳格式转换为DateTime时间格式
		/// </summary>
		/// <param name="timeStamp">Unix时间戳格式,单位为秒</param>
		/// <returns>DateTime</returns>
		public static DateTime GetTimeFromUint (string timeStamp)
		{
			DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
			// Appending seven zeros multiplies the seconds by 10^7, turning them into
			// 100-nanosecond ticks. For example, "60" becomes 600000000 ticks, which is one
			// minute. Non-numeric text makes long.Parse throw.
			long lTime = long.Parse (timeStamp + "0000000");
			TimeSpan toNow = new TimeSpan (lTime);
			return dtStart.Add (toNow);
		}

		/// <summary>
		/// Unix时间戳格式转换为DateTime时间格式
		/// </summary>
		/// <param name="timeStamp">Unix时间戳格式,单位为秒</param>
		/// <returns>DateTime</returns>
		public static DateTime GetTimeFromUint (uint timeStamp)
		{
			DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
			// Multiplying by 10000000L, the number of ticks per second, is done in long so it
			// cannot overflow uint. For example, 3600 gives 36000000000 ticks, one hour after the
			// epoch.
			long lTime = timeStamp * 10000000L;
			TimeSpan toNow = new TimeSpan (lTime);
			return dtStart.Add (toNow);
		}

		/// <summary>
		/// 按小时整理DateTime
		/// </summary>
		/// <param name="dt">时间</param>
		/// <returns>按小时取整的时间</returns>
		public static DateTime TrimDateTimeForHour (DateTime dt)
		{
			// Minutes, seconds and sub-second parts are dropped, so the time truncates downward:
			// 14:59:59 becomes 14:00:00. The result has Kind Unspecified.
			return new DateTime (dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
		}

		/// <summary>
		/// 根据TimeSpan获取时间说明
		/// </summary>
		/// <param name="ts">时间间隔</param>
		/// <returns>中文描述</returns>
		public static string GetTimeSpanDescription (TimeSpan ts)
		{
			// Only the Hours, Minutes and Seconds components are formatted, each padded to two
			// digits. Whole days are not included.
			return string.Format ("{0:d2}小时：{1:d2}分：{2:d2}秒", ts.Hours, ts.Minutes, ts.Seconds);
		}

		public static string GetTimeSpanDescriptionV2 (TimeSpan ts)
		{
			String tsDescript = null;
			// Picks the coarsest unit that fits. For example, 1.5 days shows days and hours, 90
			// minutes shows 1 hour and 30 minutes, and anything under an hour shows only minutes,
			// so 45 seconds shows 0 minutes.
			if (ts.TotalDays >= 1) {
				tsDescript = String.Format ("{0}天{1}小时", ts.Days, ts.Hours);
			} else if (ts.TotalHours >= 1) {
				tsDescript = String.Format ("{0}小时{1}分钟", ts.Hours, ts.Minutes);
			} else {
				tsDescript = String.Format ("{0}分钟", ts.Minutes);
			}
			return tsDescript;
		}

		/// <summary>
		/// 返回动态数据集，用于列表动态绑定
		/// </summary>
		/// <param name="pList">列表数据</param>
		/// <returns>动态数据集</returns>
		public static DataSet ToDataSet (IList pList)
		{
			DataSet ds = new DataSet ();
			DataTable result = new DataTable ();
			// Columns come from the public properties of the first element's runtime type, and
			// every row is read through those same PropertyInfo objects. An empty list returns a
			// DataSet holding one empty table.
			if (pList.Count > 0) {
				//定义类型和数据行
				PropertyInfo [] propertys = pList [0].GetType ().GetProperties ();
				foreach (PropertyInfo pi in propertys) {
					result.Columns.Add (pi.Name, pi.PropertyType);
				}

				for (int i = 0; i < pList.Count; i++) {
					//添加一行数据
					ArrayList tempList = new ArrayList ();
					foreach (PropertyInfo pi in propertys) {
						object obj = pi.GetValue (pList [i], null);
						tempList.Add (obj);
					}

					object [] array = tempList.ToArray ();
					// Values are added in property order, matching the columns. Passing true to
					// LoadDataRow accepts the change, so the rows end up with RowState Unchanged.
					result.LoadDataRow (array, true);
				}
			}

			ds.Tables.Add (result);
			return ds;
		}

		/// <summary>
		/// 返回动态数据集，用于列表动态绑定
		/// </summary>
		/// <typeparam name="T">类型</typeparam>
		/// <param name="list">列表数据</param>
		/// <returns>动态数据集</returns>
		public static DataSet ToDataSet<T> (IList<T> list)
		{
			// The null reaches the params overload as a null array, which leaves lstName empty, so
			// every property becomes a column.
			return ConvertHelper.ToDataSet<T> (list, null);
		}

		/// <summary>
		/// 返回动态数据集，用于列表动态绑定
		/// </summary>
		/// <typeparam name="T">类型</typeparam>
		/// <param name="pList">列表数据</param>
		/// <returns>动态数据集</returns>
		public static DataSet ToDataSet<T> (IList<T> pList, params string [] pPropertyName)
		{
			List<string> lstName = new List<string> ();
			// An empty name list means all properties are used. Otherwise only the listed names
			// become columns.
			if (pPropertyName != null)
				lstName.AddRange (pPropertyName);

			DataSet ds = new DataSet ();
			DataTable result = new DataTable ();
			if (pList.Count > 0) {
				//定义类型和数据行
				PropertyInfo [] propertys = pList [0].GetType ().GetProperties ();
				foreach (PropertyInfo pi in propertys) {
					if (lstName.Count == 0) {
						result.Columns.Add (pi.Name, pi.PropertyType);
					} else {
						if (lstName.Contains (pi.Name))
							result.Columns.Add (pi.Name, pi.PropertyType);
					}
				}

				for (int i = 0; i < pList.Count; i++) {
					//添加一行数据
					ArrayList tempList = new ArrayList ();
					// This applies the same name test as the column loop, so each row's values
					// line up with its columns.
					foreach (PropertyInfo pi in propertys) {
						if (lstName.Count == 0) {
							object obj = pi.GetValue (pList [i], null);
							tempList.Add (obj);
						} else {
							if (lstName.Contains (pi.Name)) {
								object obj = pi.GetValue (pList [i], null);
								tempList.Add (obj);
							}
						}
					}

					object [] array = tempList.ToArray ();
					result.LoadDataRow (array, true);
				}
			}

			ds.Tables.Add (result);
			return ds;
		}

		public static byte [] StringToBytes (String str, Encoding ecd = null)
		{
			// Null or empty input returns an empty array without resolving any encoding.
			if (string.IsNullOrEmpty (str)) {
				return new byte [] { };
			}

			if (ecd == null) {
				// Registering CodePagesEncodingProvider makes legacy code pages such as GB2312
				// available on .NET Core, where GetEncoding cannot otherwise find them.
				Encoding.RegisterProvider (CodePagesEncodingProvider.Instance);
				ecd = Encoding.GetEncoding ("GB2312");
			}

			return ecd.GetBytes (str);
		}

		public static int ReadIntFFromPtr (IntPtr ptr)
		{
			byte [] arr = new byte [4];
			// Reads four bytes at ptr and interprets them in the machine's byte order, as
			// BitConverter does.
			Marshal.Copy (ptr, arr, 0, 4);
			int val = BitConverter.ToInt32 (arr, 0);
			return val;
		}

		/// <summary>
		/// 放大矩型
		/// </summary>
		/// <param name="rect">源矩形</param>
		/// <param name="hScale">纵向放大倍率</param>
		/// <param name="wScale">横向放大倍率</param>
		/// <returns>新的矩形</returns>
		public static Rectangle ZoomRectangle (Rectangle rect, double hScale, double wScale)
		{
			// Position and size are scaled separately with Math.Round: X and Width use wScale,
			// while Y and Height use hScale. For example, Left 10 and Width 25 with wScale 1.5
			// give X 15 and Width 38, because 37.5 rounds to the even 38.
			Rectangle newRect = new Rectangle () { 
				X = (int)(Math.Round (rect.Left * wScale)),
				Y = (int)(Math.Round (rect.Top * hScale)),
				Width = (int)(Math.Round (rect.Width * wScale)),
				Height = (int)(Math.Round (rect.Height * hScale)),
			};

			return newRect;
		}

		/// <summary>
		/// 按位获取数值
		/// </summary>
		/// <param name="value">值</param>
		/// <param name="index">(0-31).</param>
		public static bool GetBitValue (uint value, int index)
		{
			// The index is checked first because C# uses only the low five bits of a uint shift
			// count, so an index of 33 would otherwise act like 1.
			if (index > 31 || index < 0) {
				throw new ArgumentOutOfRangeException ("index");
			}

			uint i = 1u << index;
			// For example, index 3 gives mask 8, so value 10 (binary 1010) returns true.
			return (value & i) == i;
		}

		/// <summary>
		/// 按位设置数值
		/// </summary>
		/// <param name="value">值</param>
		/// <param name="index">(0-31).</param>
		/// <param name="flag">设置开关。true：1，false：0</param>
		public static uint SetBitValue (uint value, int index, bool flag)
		{
			if (index > 31 || index < 0) {
				throw new ArgumentOutOfRangeException ("index");
			}

			uint i = 1u << index;
			// Setting ORs the mask in and clearing ANDs with its complement. For example, value
			// 10, index 1 and flag false give 8.
			return flag ? value | i : value & ~i;
		}

		/// <summary>
		/// 根据前后标识截取字符串
		/// </summary>
		public static string Split_string (string szXML, string s1, string s2)
		{
			//定义查询起始的位置  
			int i1 = szXML.IndexOf (s1, 0) + s1.Length;
			//查询结束的位置  
			int i2 = szXML.IndexOf (s2, i1);
			//两个位置之间的内容就是需要的  
			return szXML.Substring (i1, i2 - i1);

		}

		public static string GetXmlNodeValue (string xml, string NodeName)
		{
			int i;
			int j;
			string temp;
			string s = "";
			string sraw = xml;
			// Searches run on an upper-cased copy while the value is cut from sraw, so matching
			// ignores case but the result keeps its original case. This depends on upper-casing
			// leaving the string lengths unchanged.
			xml = xml.ToUpper ();
			NodeName = NodeName.ToUpper ();

			i = xml.IndexOf ("<" + NodeName);
			if (i >= 0) {
				// Only the first "<NAME" match is examined, and spaces after the name are skipped.
				// A ">" starts the value, which runs up to the next closing tag. A "/" or any
				// other character, such as an attribute or a longer name like NAMEX, gives an
				// empty result. For example, "<a>x</a>" with "a" returns "x".
				for (j = i + NodeName.Length + 1; j < xml.Length; j++) {
					temp = xml.Substring (j, 1);
					if (temp == ">") {
						i = xml.IndexOf ("</" + NodeName + ">", j + 1);
						if (i >= 0) {
							s = sraw.Substring (j + 1, i - j - 1);
							break;
						}

					} else if (temp == "/") {
						s = "";
						break;

					} else if (temp == " ") {
						continue;

					} else {
						s = "";
						break;
					}

				}

			}

			// Surrounding whitespace is trimmed. A missing node gives an empty string.
			return s.Trim ();
		}

		/// <summary>
		/// 转换bytes数组到十六进制字符串
		/// </summary>
		public static string ConvertByteToHex (byte [] bytes, string split = "", int offset = 0, int count = 0)
		{
			// Null or empty input returns null rather than an empty string.
			if (bytes == null || bytes.Length == 0) {
				return null;
			}

			StringBuilder builder = new StringBuilder ();

			// A count of 0, or a range running past the end, means everything from offset to the
			// end. For example, 5 bytes with offset 2 and count 0 prints bytes 2 to 4.
			count = (count == 0 || count + offset > bytes.Length) ? bytes.Length - offset : count;

			for (int i = offset; i < offset + count; ++i) {
				// split is written before every byte, and the leading one is removed at the end.
				// For example, {0x0A, 0xFF} with "-" builds "-0A-FF" and returns "0A-FF". A null
				// split removes nothing.
				builder.AppendFormat ("{0}{1:X2}", split, bytes [i]);
			}

			return builder.Remove (0, (split?.Length ?? 0)).ToString ();
		}
	}
}
