/*
 * Checks BinaryPlist against the Claunia.PropertyList codec in both directions. One test
 * serialises a tree of Plist nodes and reads it back with PropertyListParser. The other writes NS
 * objects with BinaryPropertyListWriter and parses them into Plist nodes. The inputs cover ASCII
 * and non-ASCII strings, large and negative integers, byte slices, nested dictionaries and arrays.
 */
using System.Linq;
using System.Text;
using Claunia.PropertyList;
using telbetia;
using Xunit;

public class BinaryPlistTests
{
	[Fact]
	public void SerializeIsReadBackByAnotherCodec()
	{
		PlistDictionary root = new PlistDictionary();
		PlistDictionary inner = new PlistDictionary();
		inner["ascii"] = new PlistValue<string>("Netflix");
		// Non-ASCII characters, which a binary plist stores as UTF-16 instead of ASCII.
		inner["unicode"] = new PlistValue<string>("Café – Ünïcode title");
		inner["number"] = new PlistValue<int>(70000);
		inner["negative"] = new PlistValue<int>(-2);
		byte[] bytes = Enumerable.Range(0, 40).Select(i => (byte)i).ToArray();
		// Writes bytes 5 to 36 of the 0 to 39 buffer. The output must therefore hold the slice
		// rather than the whole array, and the read-back compares against the same
		// Skip(5).Take(32).
		inner["data"] = new PlistData(bytes, 5, 32);
		PlistArray list = new PlistArray();
		for (int i = 0; i < 20; i++)
		{
			list.Add(new PlistValue<int>(i % 3));
		}
		inner["list"] = list;
		root["_i"] = new PlistValue<string>("_tiC");
		root["_c"] = inner;
		root["same"] = new PlistValue<string>("_tiC");

		NSDictionary read = (NSDictionary)PropertyListParser.Parse(BinaryPlist.Serialize(new PlistDocument(root)));

		// Sorting both key lists compares only the set of keys, not their order.
		Assert.Equal(new[] { "_i", "_c", "same" }.OrderBy(k => k), read.Keys.OrderBy(k => k));
		Assert.Equal("_tiC", read["same"].ToString());
		NSDictionary c = (NSDictionary)read["_c"];
		Assert.Equal("Netflix", c["ascii"].ToString());
		Assert.Equal("Café – Ünïcode title", c["unicode"].ToString());
		Assert.Equal(70000, ((NSNumber)c["number"]).ToInt());
		Assert.Equal(-2, ((NSNumber)c["negative"]).ToInt());
		Assert.Equal(bytes.Skip(5).Take(32), ((NSData)c["data"]).Bytes);
		NSArray array = (NSArray)c["list"];
		Assert.Equal(20, array.Count);
		Assert.Equal(Enumerable.Range(0, 20).Select(i => i % 3), array.Select(n => ((NSNumber)n).ToInt()));
	}

	[Fact]
	public void ParseReadsAnotherCodecsOutput()
	{
		NSDictionary apps = new NSDictionary();
		// Sixteen entries, and later a text over fifteen characters, are too long for the count
		// kept in a marker byte's low four bits. The parser has to read the count from the integer
		// that follows the marker.
		for (int i = 0; i < 16; i++)
		{
			apps.Add("com.example.app" + i, new NSString("App " + i));
		}
		NSDictionary content = new NSDictionary();
		content.Add("_tiFocus", new NSNumber(true));
		content.Add("hidden", new NSNumber(false));
		content.Add("_tiText", new NSString("Ünïcode and a much longer text than fifteen characters"));
		content.Add("state", new NSNumber(2));
		content.Add("duration", new NSNumber(5400));
		content.Add("pk", new NSData(Encoding.ASCII.GetBytes("thirty-two bytes of public key!!")));
		content.Add("apps", apps);
		content.Add("array", new NSArray(new NSString("a"), new NSNumber(1)));
		NSDictionary message = new NSDictionary();
		message.Add("_i", new NSString("_tiStart"));
		message.Add("_c", content);

		PlistDictionary root = BinaryPlist.Parse(BinaryPropertyListWriter.WriteToArray(message)).GetRoot();

		Assert.Equal("_tiStart", ((PlistValue<string>)root["_i"]).GetValue());
		PlistDictionary c = (PlistDictionary)root["_c"];
		// The casts pin the parsed types: booleans come back as PlistValue<bool> and integers as
		// PlistValue<int>, so any other type fails the test.
		Assert.True(((PlistValue<bool>)c["_tiFocus"]).GetValue());
		Assert.False(((PlistValue<bool>)c["hidden"]).GetValue());
		Assert.Equal("Ünïcode and a much longer text than fifteen characters", ((PlistValue<string>)c["_tiText"]).GetValue());
		Assert.Equal(2, ((PlistValue<int>)c["state"]).GetValue());
		Assert.Equal(5400, ((PlistValue<int>)c["duration"]).GetValue());
		Assert.Equal("thirty-two bytes of public key!!", Encoding.ASCII.GetString(((PlistData)c["pk"]).GetBytes()));
		PlistDictionary read = (PlistDictionary)c["apps"];
		Assert.Equal(16, read.GetCount());
		Assert.Equal("App 15", ((PlistValue<string>)read["com.example.app15"]).GetValue());
		PlistArray array = (PlistArray)c["array"];
		Assert.Equal(2, array.GetCount());
		Assert.Equal("a", ((PlistValue<string>)array[0]).GetValue());
		Assert.Equal(1, ((PlistValue<int>)array[1]).GetValue());
	}
}
