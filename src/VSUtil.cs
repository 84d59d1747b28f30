using System;
using System.IO;
using System.Security.Cryptography;
using Ionic.Zlib;

/// <summary>
/// Contains common utility methods for services.
/// </summary>
public static class VSUtil {
	/// <summary>
	/// Encodes and packs the data string into the format expected by the server.
	/// </summary>
	public static string PackData(byte[] data) {
		// Compressed then Base64-encoded: 30 compressed bytes become 40 characters.
		byte[] compressedData = CompressData(data);
		string str = Convert.ToBase64String(compressedData);	
		return str;
	}

	/// <summary>
	/// Unpacks and decodes the specified data string.
	/// </summary>
	/// <returns>The unpacked data.</returns>
	/// <param name="dataString">Data string to unpack.</param>
	public static byte[] UnpackData(string dataString) {
		// Invalid Base64 throws FormatException, and bad gzip data throws while decompressing.
		byte[] compressedData = Convert.FromBase64String(dataString);
		byte[] data = DecompressData(compressedData);	
		return data;
	}
	
	private static byte[] CompressData(byte[] input) {
		using (MemoryStream ms = new MemoryStream()) {
			// leaveOpen keeps ms usable. Disposing zip first writes the gzip trailer, so reading
			// ms inside this block would give truncated data.
			using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true)) {
				zip.Write(input, 0, input.Length);
			}
			ms.Seek(0, SeekOrigin.Begin);
			// The int cast limits output to int.MaxValue bytes.
			byte[] compressedData = new byte[(int)ms.Length];
			ms.Read(compressedData, 0, (int)ms.Length);
			return compressedData;
		}
	}
	
	private static byte[] DecompressData(byte[] input) {
		using (MemoryStream ms = new MemoryStream(input)) {
			using (MemoryStream msdecomp = new MemoryStream()) {
				using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress, true)) {
					byte[] buffer = new byte[4096];
					int read = 0;
					
					do {
						// Reads in 4096-byte chunks until Read returns 0 at the end of the stream.
						read = zip.Read(buffer, 0, 4096);
						if (read > 0) {
							msdecomp.Write(buffer, 0, read);
						}
					} while (read > 0);
				}
				
				msdecomp.Seek(0, SeekOrigin.Begin);
				byte[] decompressedData = new byte[(int)msdecomp.Length];
				msdecomp.Read(decompressedData, 0, (int)msdecomp.Length);
				return decompressedData;
			}	
		}
	}
}
