// VSUtil packs game data for the VS server as Base64 of gzip and unpacks what the server sends back.
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

public class VSUtilTests
{
	static readonly byte[] Data = Encoding.UTF8.GetBytes("{\"deck\":[1,2,3],\"name\":\"RAINBOW\"}");

	[Fact]
	public void PackedDataIsBase64OfGzip()
	{
		string packed = VSUtil.PackData(Data);

		// Decompressed here with GZipStream, independently of VSUtil, to prove the format.
		// UnpackData is then checked for the round trip.
		using (GZipStream zip = new GZipStream(new MemoryStream(System.Convert.FromBase64String(packed)), CompressionMode.Decompress))
		using (MemoryStream plain = new MemoryStream())
		{
			zip.CopyTo(plain);
			Assert.Equal(Data, plain.ToArray());
		}
		Assert.Equal(Data, VSUtil.UnpackData(packed));
	}

	[Fact]
	public void UnpacksGzipMadeElsewhere()
	{
		MemoryStream packed = new MemoryStream();
		// leaveOpen keeps packed usable. Disposing zip before ToArray writes out the gzip trailer.
		using (GZipStream zip = new GZipStream(packed, CompressionLevel.Optimal, true))
			zip.Write(Data, 0, Data.Length);

		Assert.Equal(Data, VSUtil.UnpackData(System.Convert.ToBase64String(packed.ToArray())));
	}
}
