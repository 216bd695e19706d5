/*
 * Builds checksums and hash strings from two MurmurHash2 runs over the same bytes with different
 * seeds. HashConstantLength packs both 32-bit results into eight bytes in a fixed scrambled order,
 * Hash joins their decimal forms and encodes them, and GetHashCode adds them.
 */
using System;

public static class SimpleHash {
	const uint seed1 = 1616289077;
	const uint seed2 = 2007798261;

	static MurmurHash2InlineBitConverter instance = new MurmurHash2InlineBitConverter();

	public static byte[] HashConstantLength(byte[] data) {
		byte[] ret = new byte[8];
		uint iHash = instance.Hash(data, seed1);
		// The first hash fills bytes 0, 5, 2 and 7 from most to least significant, and the second
		// fills 4, 1, 6 and 3, so any change to this order changes every stored value.
		ret[0] = (byte)( iHash >> 24 );
		ret[5] = (byte)( iHash >> 16 );
		ret[2] = (byte)( iHash >> 8 );
		ret[7] = (byte)( iHash );

		iHash = instance.Hash(data, seed2);
		ret[4] = (byte)( iHash >> 24 );
		ret[1] = (byte)( iHash >> 16 );
		ret[6] = (byte)( iHash >> 8 );
		ret[3] = (byte)( iHash );
		return ret;
	}

	public static string Hash(byte[] data){
		return (instance.Hash(data, seed1).ToString()+instance.Hash(data, seed2)).Base64Encode();
	}

	public static uint GetHashCode(byte[] data) {
		// The sum of two uints wraps around on overflow in C#'s default unchecked context.
		return instance.Hash(data, seed1)+instance.Hash(data, seed2);
	}
}

public class MurmurHash2InlineBitConverter
	{
		private const UInt32 m = 0x5bd1e995;

		private const Int32 r = 24;

        public MurmurHash2InlineBitConverter() {
        }

    public uint Hash(byte[] data)
        {
            return Hash(data, 0xc58f1a7b);
        }

        public UInt32 Hash(byte[] data, UInt32 seed)
        {
            Int32 length = data.Length;
            // Empty input returns 0 whatever the seed.
            if (length == 0)
                return 0;
            UInt32 h = seed ^ (UInt32)length;
            int currentIndex = 0;

            while (length >= 4)
            {
                UInt32 k = (UInt32)(data[currentIndex++] | data[currentIndex++] << 8 | data[currentIndex++] << 16 | data[currentIndex++] << 24);
                k *= m;
                k ^= k >> r;
                k *= m;

                h *= m;
                h ^= k;
                length -= 4;
            }
            // Handles the one to three bytes left after the 4-byte blocks; a 7-byte input, for
            // example, mixes one block and then takes case 3 for bytes 4 to 6.
            switch (length)
            {
                case 3:
                    h ^= (UInt16)(data[currentIndex++] | data[currentIndex++] << 8);
                    h ^= (UInt32)(data[currentIndex] << 16);
                    h *= m;
                    break;
                case 2:
                    h ^= (UInt16)(data[currentIndex++] | data[currentIndex] << 8);
                    h *= m;
                    break;
                case 1:
                    h ^= data[currentIndex];
                    h *= m;
                    break;
                default:
                    break;
            }

            h ^= h >> 13;
            h *= m;
            h ^= h >> 15;

            return h;
        }
    }
