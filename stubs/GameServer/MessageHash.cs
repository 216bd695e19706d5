// Part of the stand-in for the game's own server: the check value the server puts in its hashed
// answers, made as the game's client checks it (ValidatingMessage: the message text and the
// request's random id, in UTF-16, hashed twice with MurmurHash2 and written in Base64).
using System;
using System.Text;

namespace GameServer
{
	static class MessageHash
	{
		const uint SEED1 = 1616289077;
		const uint SEED2 = 2007798261;
		const uint M = 0x5bd1e995;

		public static string Hash(string message, int rid)
		{
			if (rid != 0)
			{
				message = string.Format("{0},{1}", message, rid);
			}
			byte[] data = Encoding.Unicode.GetBytes(message);
			string digits = Murmur2(data, SEED1).ToString() + Murmur2(data, SEED2);
			return Convert.ToBase64String(Encoding.Unicode.GetBytes(digits));
		}

		/// <summary>
		/// A date as the client writes it into a hashed message: nothing when unset, else UTC "u".
		/// </summary>
		public static string Date(DateTime date)
		{
			return date == default(DateTime) ? "" : date.ToUniversalTime().ToString("u");
		}

		static uint Murmur2(byte[] data, uint seed)
		{
			int length = data.Length;
			if (length == 0)
			{
				return 0;
			}
			uint h = seed ^ (uint)length;
			int i = 0;
			while (length >= 4)
			{
				uint k = (uint)(data[i] | data[i + 1] << 8 | data[i + 2] << 16 | data[i + 3] << 24);
				i += 4;
				k *= M;
				k ^= k >> 24;
				k *= M;
				h *= M;
				h ^= k;
				length -= 4;
			}
			switch (length)
			{
				case 3:
					h ^= (ushort)(data[i] | data[i + 1] << 8);
					h ^= (uint)(data[i + 2] << 16);
					h *= M;
					break;
				case 2:
					h ^= (ushort)(data[i] | data[i + 1] << 8);
					h *= M;
					break;
				case 1:
					h ^= data[i];
					h *= M;
					break;
			}
			h ^= h >> 13;
			h *= M;
			h ^= h >> 15;
			return h;
		}
	}
}
