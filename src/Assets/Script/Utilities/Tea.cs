// XXTEA cipher over UTF-8 text with a 128-bit key made from the key's UTF-8 bytes; the cipher text is Base64.
using System;
using System.Text;

namespace Assets.Script.Utilities
{
	public static class Tea
	{
		/// <summary>
		/// Added to sum once per round; it is odd, so the decrypt loop's sum, counting down from
		/// rounds * DELTA with wraparound, reaches 0 only after exactly rounds steps.
		/// </summary>
		private const uint DELTA = 0x9E3779B9;

		public static string Encrypt(string data, string key)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			if (bytes.Length == 0)
			{
				return string.Empty;
			}
			// The last word holds the byte length, so Decrypt can cut off the zero padding: 5
			// bytes give 2 data words plus a length word of 5.
			uint[] v = ToUInts(bytes, true);
			Code(v, ToKey(key), true);
			return Convert.ToBase64String(ToBytes(v, v.Length * 4));
		}

		public static string Decrypt(string data, string key)
		{
			byte[] bytes = new byte[data.Length];
			int count;
			if (!Convert.TryFromBase64String(data, bytes, out count))
			{
				return null;	// not cipher text (a damaged or plain file)
			}
			if (count == 0)
			{
				return string.Empty;
			}
			Array.Resize(ref bytes, count);
			uint[] v = ToUInts(bytes, false);
			Code(v, ToKey(key), false);
			// Encrypt's n data words hold between 4n-3 and 4n bytes, so the stored length must lie
			// in that range: 3 words give max 8 and accept 5 to 8.
			int length = (int)v[v.Length - 1];
			int max = (v.Length - 1) * 4;
			if (length < max - 3 || length > max)
			{
				return null;	// not made with this key
			}
			return Encoding.UTF8.GetString(ToBytes(v, length));
		}

		// Words of the data, little-endian; with its byte length as one more word when the text is being encrypted.
		private static uint[] ToUInts(byte[] data, bool withLength)
		{
			int n = (data.Length + 3) / 4;
			uint[] v = new uint[withLength ? n + 1 : n];
			Buffer.BlockCopy(data, 0, v, 0, data.Length);
			if (withLength)
			{
				v[n] = (uint)data.Length;
			}
			return v;
		}

		private static byte[] ToBytes(uint[] v, int length)
		{
			byte[] bytes = new byte[length];
			Buffer.BlockCopy(v, 0, bytes, 0, length);
			return bytes;
		}

		private static uint[] ToKey(string key)
		{
			byte[] bytes = new byte[16];
			byte[] keyBytes = Encoding.UTF8.GetBytes(key);
			// Only the first 16 key bytes count; a shorter key is padded with zero bytes.
			Array.Copy(keyBytes, bytes, Math.Min(16, keyBytes.Length));
			return ToUInts(bytes, false);
		}

		private static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k)
		{
			// (p & 3) ^ e picks one of the four key words, varying with the word's position and
			// the round.
			return ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
		}

		private static void Code(uint[] v, uint[] k, bool encrypt)
		{
			int n = v.Length - 1;
			// Fewer words get more rounds: 3 words give n = 2 and 6 + 52 / 3 = 23 rounds.
			uint rounds = (uint)(6 + 52 / (n + 1));
			uint y, z, e;
			int p;
			unchecked
			{
				if (encrypt)
				{
					uint sum = 0;
					z = v[n];
					while (rounds-- > 0)
					{
						sum += DELTA;
						e = sum >> 2 & 3;
						for (p = 0; p < n; p++)
						{
							y = v[p + 1];
							z = v[p] += MX(sum, y, z, p, e, k);
						}
						y = v[0];
						z = v[n] += MX(sum, y, z, p, e, k);
					}
				}
				else
				{
					uint sum = rounds * DELTA;
					y = v[0];
					while (sum != 0)
					{
						e = sum >> 2 & 3;
						for (p = n; p > 0; p--)
						{
							z = v[p - 1];
							y = v[p] -= MX(sum, y, z, p, e, k);
						}
						z = v[n];
						y = v[0] -= MX(sum, y, z, p, e, k);
						sum -= DELTA;
					}
				}
			}
		}
	}
}
