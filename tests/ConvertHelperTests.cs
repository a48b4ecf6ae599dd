/*
 * Checks ConvertHelper by feeding it known inputs and comparing the results with fixed expected
 * values. Round trips, where one conversion undoes another, check both directions at once. The
 * shared Pair and Triple values are used by several tests, so their field values 1 to 5 appear in
 * many expected arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace EmptyDatabase
{
	//ConvertHelper 各项转换的测试
	public class ConvertHelperTests
	{
		[StructLayout (LayoutKind.Sequential)]
		public struct Pair
		{
			public int A;
			public int B;
		}

		[StructLayout (LayoutKind.Sequential)]
		public struct Triple
		{
			public int A;
			public int B;
			public int C;
		}

		public class Row
		{
			public int Id { get; set; }
			public string Name { get; set; }
			public double Score { get; set; }
		}

		static readonly Pair pair = new Pair { A = 1, B = 2 };
		static readonly Triple triple = new Triple { A = 3, B = 4, C = 5 };

		[Fact]
		public void StructsToBytesAndBack ()
		{
			Assert.Equal (new [] { pair }, ConvertHelper.Byte2Struct<Pair> (ConvertHelper.StructToBytes (pair)));

			// Pair's 8 bytes followed by Triple's 12 give 20 bytes, read back as five ints in
			// order.
			byte [] two = ConvertHelper.StructToBytes (pair, triple);
			Assert.Equal (new [] { 1, 2, 3, 4, 5 }, ConvertHelper.Byte2Struct<int> (two));
			Assert.Equal (two, ConvertHelper.StructToBytes2 (pair, triple));

			List<Pair> pairs = new List<Pair> { pair, new Pair { A = 6, B = 7 } };
			Assert.Equal (pairs, ConvertHelper.Byte2Struct<Pair> (ConvertHelper.StructToBytes (pairs)));

			// A boxed int (4 bytes), a Triple (12) and a short (2) pack to 18 bytes. Reading ints
			// takes 18 / 4 = 4 whole values, and the short sits at offset 16.
			byte [] mixed = ConvertHelper.StructToBytes (new List<object> { 8, triple, (short)9 });
			Assert.Equal (18, mixed.Length);
			Assert.Equal (new [] { 8, 3, 4, 5 }, ConvertHelper.Byte2Struct<int> (mixed));
			Assert.Equal (9, BitConverter.ToInt16 (mixed, 16));

			// 末尾不足一个元素的字节被忽略
			Assert.Equal (2, ConvertHelper.Byte2Struct<int> (new byte [10]).Count);
		}

		[Fact]
		public void StructsThroughUnmanagedMemory ()
		{
			IntPtr ptr = ConvertHelper.StructToIntPtr (pair);
			try {
				// The copy is advanced so that ptr keeps the address to free; moving 4 bytes takes
				// it from A to B.
				IntPtr second = ptr;
				ConvertHelper.PtrMoveSize (ref second, 4);
				Assert.Equal (1, ConvertHelper.ReadIntFFromPtr (ptr));
				Assert.Equal (2, ConvertHelper.ReadIntFFromPtr (second));

				// The expected ints show Triple, then Pair, then the 8 bytes read from ptr, which
				// hold Pair again.
				byte [] bytes = ConvertHelper.StructToBytes3 (triple, pair, ptr, 8);
				Assert.Equal (new [] { 3, 4, 5, 1, 2, 1, 2 }, ConvertHelper.Byte2Struct<int> (bytes));
			} finally {
				Marshal.FreeHGlobal (ptr);
			}
		}

		[Fact]
		public void UnixTimeStamps ()
		{
			// 86460 seconds is one day plus 60 seconds. Taking the difference from the time for 0
			// checks the offset whatever zone the results are shown in.
			DateTime time = ConvertHelper.GetTimeFromUint (86460u);
			Assert.Equal (time, ConvertHelper.GetTimeFromUint ("86460"));
			Assert.Equal (TimeSpan.FromSeconds (86460), time - ConvertHelper.GetTimeFromUint (0u));
			Assert.Equal (86460u, ConvertHelper.GetTimeStamp (time));
			Assert.Equal (new DateTime (2020, 5, 6, 7, 0, 0), ConvertHelper.TrimDateTimeForHour (new DateTime (2020, 5, 6, 7, 8, 9, 10)));
			Assert.Throws<OverflowException> (() => ConvertHelper.GetTimeStamp (new DateTime (1960, 1, 1)));
		}

		[Fact]
		public void TimeSpansAsText ()
		{
			// The day part is not shown, and each field is padded to two digits.
			Assert.Equal ("02小时：03分：04秒", ConvertHelper.GetTimeSpanDescription (new TimeSpan (1, 2, 3, 4)));
			// When days are present only days and hours appear, and 45 seconds gives 0 minutes.
			Assert.Equal ("1天2小时", ConvertHelper.GetTimeSpanDescriptionV2 (new TimeSpan (1, 2, 3, 4)));
			Assert.Equal ("1小时30分钟", ConvertHelper.GetTimeSpanDescriptionV2 (TimeSpan.FromMinutes (90)));
			Assert.Equal ("0分钟", ConvertHelper.GetTimeSpanDescriptionV2 (TimeSpan.FromSeconds (45)));
		}

		[Fact]
		public void ListsIntoDataSets ()
		{
			List<Row> rows = new List<Row> { new Row { Id = 1, Name = "a", Score = 1.5 }, new Row { Id = 2, Name = "b", Score = 2.5 } };
			foreach (DataSet all in new [] { ConvertHelper.ToDataSet ((IList)rows), ConvertHelper.ToDataSet<Row> (rows) }) {
				DataTable table = all.Tables [0];
				Assert.Equal (new [] { "Id", "Name", "Score" }, table.Columns.Cast<DataColumn> ().Select (c => c.ColumnName));
				Assert.Equal (new object [] { 2, "b", 2.5 }, table.Rows [1].ItemArray);
				// Unchanged means the rows are committed, not left in the Added state.
				Assert.Equal (DataRowState.Unchanged, table.Rows [1].RowState);
			}

			// Selected columns come out in declaration order, Id before Score, not in argument
			// order.
			DataTable named = ConvertHelper.ToDataSet<Row> (rows, "Score", "Id").Tables [0];
			Assert.Equal (new [] { "Id", "Score" }, named.Columns.Cast<DataColumn> ().Select (c => c.ColumnName));
			Assert.Equal (new object [] { 1, 1.5 }, named.Rows [0].ItemArray);

			DataSet empty = ConvertHelper.ToDataSet<Row> (new List<Row> ());
			Assert.Single (empty.Tables.Cast<DataTable> ());
			Assert.Empty (empty.Tables [0].Columns);
		}

		[Fact]
		public void TextIntoBytes ()
		{
			Assert.Equal (new byte [] { 0xD6, 0xD0, 0xCE, 0xC4 }, ConvertHelper.StringToBytes ("中文"));
			Assert.Equal (new byte [] { 0xE4, 0xB8, 0xAD }, ConvertHelper.StringToBytes ("中", Encoding.UTF8));
			Assert.Empty (ConvertHelper.StringToBytes (""));
		}

		[Fact]
		public void ZoomRectangleScalesEachAxis ()
		{
			// The expected values equal x and width divided by the first factor (10 / 2 = 5, 30 /
			// 2 = 15) and y and height divided by the second (20 / 0.5 = 40).
			Assert.Equal (new Rectangle (5, 40, 15, 80), ConvertHelper.ZoomRectangle (new Rectangle (10, 20, 30, 40), 2.0, 0.5));
		}

		[Fact]
		public void Bits ()
		{
			// Bit indexes run from 0 to 31, with 31 as the top bit 0x80000000; 32 and -1 must
			// throw.
			Assert.True (ConvertHelper.GetBitValue (0x80000000, 31));
			Assert.False (ConvertHelper.GetBitValue (0x7FFFFFFF, 31));
			Assert.True (ConvertHelper.GetBitValue (4, 2));
			Assert.Equal (0x80000000, ConvertHelper.SetBitValue (0, 31, true));
			Assert.Equal (0x7FFFFFFFu, ConvertHelper.SetBitValue (0xFFFFFFFF, 31, false));
			Assert.Throws<ArgumentOutOfRangeException> (() => ConvertHelper.GetBitValue (0, 32));
			Assert.Throws<ArgumentOutOfRangeException> (() => ConvertHelper.SetBitValue (0, -1, true));
		}

		[Fact]
		public void TextCuts ()
		{
			// Only the text between the first start marker and the next end marker is returned, so
			// the second pair is ignored.
			Assert.Equal ("x", ConvertHelper.Split_string ("a[x]b[y]", "[", "]"));
			// Tag matching ignores case and allows a space before the bracket that closes the
			// opening tag.
			Assert.Equal ("Hello World", ConvertHelper.GetXmlNodeValue ("<Root><Name >Hello World</name></Root>", "NAME"));
			Assert.Equal ("", ConvertHelper.GetXmlNodeValue ("<Name id=\"1\">x</Name>", "Name"));
			Assert.Equal ("", ConvertHelper.GetXmlNodeValue ("<Name/>", "Name"));
			Assert.Equal ("", ConvertHelper.GetXmlNodeValue ("<Other>x</Other>", "Name"));
		}

		[Fact]
		public void BytesAsHex ()
		{
			byte [] bytes = { 0x0A, 0xFF, 0x10 };
			Assert.Equal ("0A-FF-10", ConvertHelper.ConvertByteToHex (bytes, "-"));
			Assert.Equal ("0AFF10", ConvertHelper.ConvertByteToHex (bytes));
			Assert.Equal ("FF", ConvertHelper.ConvertByteToHex (bytes, "", 1, 1));
			// A count that runs past the end is cut to the bytes that remain.
			Assert.Equal ("FF10", ConvertHelper.ConvertByteToHex (bytes, "", 1, 5));
			Assert.Null (ConvertHelper.ConvertByteToHex (null));
			Assert.Null (ConvertHelper.ConvertByteToHex (new byte [] { }));
		}
	}
}
