// Stands in for SevenZip.Compression.LZMA.Decoder (7-Zip LZMA SDK), handing on to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}

namespace SevenZip.Compression.LZMA
{
	public class Decoder
	{
		private byte[] m_Properties;

		public void SetDecoderProperties(byte[] properties)
		{
			// ArgumentException here, not the SDK's InvalidParamException; lc, lp, pb go
			// unchecked.
			if (properties == null || properties.Length < 5)
			{
				throw new ArgumentException("LZMA properties need 5 bytes.");
			}
			m_Properties = properties;
		}

		// inSize is not needed (the SDK ignores it too); outSize -1 means the stream ends with an end marker.
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			long start = inStream.CanSeek ? inStream.Position : 0;
			using (LzmaStream lzma = new LzmaStream(m_Properties, inStream, -1, outSize))
			{
				lzma.CopyTo(outStream);
				if (progress != null)
				{
					progress.SetProgress(inStream.CanSeek ? inStream.Position - start : -1, outSize);
				}
			}
		}
	}
}
