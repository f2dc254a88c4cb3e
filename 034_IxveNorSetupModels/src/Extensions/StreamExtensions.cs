using System.IO;

namespace IxveNor.Setup.Models.Extensions
{
	public static class StreamExtensions
	{
		/// <summary>
		/// Reads the bytes from a stream.
		/// </summary>
		/// <param name="input"><see cref="Stream"/> to read from.</param>
		/// <returns>Converts a stream to an array of bytes.</returns>
		public static byte[] ToByteArray(this Stream input)
		{
			// Copies the stream in 16 KB blocks, 16 * 1024 = 16384 bytes, until Read returns 0.
			// Reading starts at the stream's current position, and the stream is left open and
			// positioned at its end.
			var buffer = new byte[16 * 1024];
			using (var ms = new MemoryStream())
			{
				int read;

				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}

				return ms.ToArray();
			}
		}
	}
}
