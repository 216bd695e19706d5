/// <summary>
/// Obscures strings by XOR-ing their bytes with a repeating key and wraps the result in Base64. The
/// static constructor builds the key once: it takes the first password's bytes and XORs each one
/// with the second and third passwords' bytes at the same index modulo their lengths, so the key is
/// as long as the first password. XOR undoes itself, so Decrypt and DecryptBytes reverse Encrypt by
/// decoding Base64 and applying the same key from index zero. They return null for null input or
/// failed decoding. EncryptBytes applies the key but skips Base64, and the utf8 flag picks
/// Decrypt's byte-to-string conversion.
/// </summary>
public static class SimpleEncryption {
	public const int numPrimes = 95;
	
	private static string password1 = "PLACEHOLDER_ENCRYPTION_PASSWORD_1";
	private static string password2 = "PLACEHOLDER_ENCRYPTION_PASSWORD_2";
	private static string password3 = "PLACEHOLDER_ENCRYPTION_PASSWORD_3";
	private static byte[] binaryPassword;
	private static int passwordLength;
	public static int[] primes = {467, 271, 257, 293, 499, 193, 223,  53, 461,  17, 149, 373, 137, 251,  41, 409, 19, 263, 103, 233, 163, 439, 433,  11, 443, 463,  47,   5,   29,   31,  431, 101, 307, 179, 383,  73,  83, 127, 67,  71,  43, 241, 487,  13, 277,  23, 347, 139, 181, 479, 311, 199, 283,  79, 331, 197, 349,  61,  59,    3, 113, 211, 239, 131, 227, 151, 379, 167, 313, 229, 389, 421, 281,  89, 401, 269, 367, 491, 157,    2, 317,    7, 457,  37, 359, 337, 109, 353, 449, 191,  97, 173, 419, 107, 397 };

	static SimpleEncryption(){
		binaryPassword = password1.GetBytes();
		byte[] bytes2 = password2.GetBytes();
		byte[] bytes3 = password3.GetBytes();
		for(int i=0;i<binaryPassword.Length;i++){
			binaryPassword[i] ^= bytes2[i%bytes2.Length];
			binaryPassword[i] ^= bytes3[i % bytes3.Length];
		}
		passwordLength = binaryPassword.Length;
	}

	public static byte[] EncryptBytes( string input ){
		byte[] bytes = input.GetBytes();
		for(int i=0;i<bytes.Length;i++) {
			bytes[i] ^= binaryPassword[i%passwordLength];
		}
		return bytes;
	}

	public static string Encrypt( string input ){
		byte[] bytes = input.GetBytes();
		for(int i=0;i<bytes.Length;i++) {
			bytes[i] ^= binaryPassword[i%passwordLength];
		}
		return bytes.ToBase64();
	}

	public static string Decrypt(string input, bool utf8=false) {
		if(input == null) return null;
		byte[] bytes = input.Base64DecodeIntoBytes();
		if(bytes == null) {
			ZENLANIX.Debug.LogError( "Decrypt failed because base64 decode failed. "+input );
			return null;
		}
		for(int i = 0; i < bytes.Length; i++) {
			bytes[i] ^= binaryPassword[i % passwordLength];
		}
		if(utf8) {
			return bytes.GetStringUtf8();
		}
		return bytes.GetString();
	}

	public static byte[] DecryptBytes(string input) {
		if(input == null) return null;
		byte[] bytes = input.Base64DecodeIntoBytes();
		if(bytes == null) {
			ZENLANIX.Debug.LogError( "Decrypt failed because base64 decode failed. "+input );
			return null;
		}
		for(int i = 0; i < bytes.Length; i++) {
			bytes[i] ^= binaryPassword[i % passwordLength];
		}
		return bytes;
	}
}
