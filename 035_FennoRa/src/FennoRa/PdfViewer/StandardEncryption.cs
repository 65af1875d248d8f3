namespace FennoRa.PdfViewer
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// This implements the standard PDF security handler
	/// </summary>
	class StandardEncryption : Encrypt
	{
		/// <summary>
		/// This is an implementation of Algorithm 2 in the Pdf reference
		/// </summary>
		/// <param name="userPassword">User password in a byte array</param>
		/// <param name="firstDocIdValue">The first element of the document ID array</param>
		/// <param name="keyBitLength">Encryption key length</param>
		/// <param name="revision">Security Handler revision</param>
		/// <param name="oValue">The O entry value from the Encrypt dictionary</param>
		/// <param name="pValue">The P entry value from the Encrypt dictionary</param>
		/// <param name="encryptMetadata">Whether the document metadata is to be encrypted</param>
		/// <returns>Calculated encryption key byte array</returns>
		private byte[] calculateGeneralEncryptionKey(byte[] userPassword,
			byte[] firstDocIdValue, int keyBitLength, int revision,
			byte[] oValue, int pValue, bool encryptMetadata)
		{
			// Hash input order is fixed: padded password, O entry, P as four little-endian bytes,
			// first ID, then an optional 0xFF marker.
			List<byte> temp = new List<byte>();
			byte[] paddedPassword = PadPassword(userPassword);
			temp.AddRange(paddedPassword);
			temp.AddRange(oValue);
			temp.Add((byte)(pValue & 255));
			temp.Add((byte)((pValue >> 8) & 255));
			temp.Add((byte)((pValue >> 16) & 255));
			// The top byte needs no mask since the cast to byte keeps only the low 8 bits,
			// including for a negative P.
			temp.Add((byte)(pValue >> 24));
			if (firstDocIdValue != null)
			{
				temp.AddRange(firstDocIdValue);
			}
			// From revision 4, documents with unencrypted metadata add four 0xFF bytes to the
			// hash.
			if (revision >= 4 && !encryptMetadata)
			{
				for (int i = 0; i < 4; i++) { temp.Add(0xFF); }
			}
			MD5Managed md5 = new MD5Managed();
			md5.ComputeHash(temp.ToArray());
			byte[] hash = md5.Hash;
			// Revision 2 always uses a 5-byte (40-bit) key; later revisions use keyBitLength / 8,
			// e.g. 128 bits gives 16 bytes.
			int length = revision == 2 ? 5 : keyBitLength / 8;
			byte[] result = new byte[length];
			byte[] temp2 = new byte[result.Length];
			Array.Copy(hash, 0, temp2, 0, result.Length);
			// Do the hashing iteration for revision 3 and greater
			if (revision >= 3)
			{
				md5.Initialize();
				for (int i = 0; i < 50; i++)
				{
					// Each of the 50 rounds hashes only the first key-length bytes of the last
					// digest.
					Array.Copy(md5.ComputeHash(temp2), 0, temp2, 0, result.Length);
					md5.Initialize();
				}
			}
			Array.Copy(temp2, 0, result, 0, result.Length);
			return result;
		}

		/// <summary>
		/// This is an implementation of Algorithm 3 in the Pdf reference
		/// </summary>
		/// <param name="ownerPassword">Owner password in a byte array</param>
		/// <param name="keyBitLength">Encryption key length</param>
		/// <param name="revision">Security Handler revision</param>
		/// <returns>Byte array containing encryption key</returns>
		private byte[] getInitialOwnerPasswordKeyBytes(
			byte[] ownerPassword, int keyBitLength, int revision)
		{
			MD5Managed md5 = new MD5Managed();
			md5.ComputeHash(PadPassword(ownerPassword));
			if (revision >= 3)
			{
				md5.Initialize();
				for (int i = 0; i < 50; i++)
				{
					// Each round hashes the previous digest in full; only keyBitLength / 8 bytes
					// are kept afterwards.
					md5.ComputeHash(md5.Hash);
				}
			}
			// Revision 2 keys must be 40 bits, so keyBitLength must be 40 here for the key length
			// to match.
			byte[] result = new byte[keyBitLength / 8];
			Array.Copy(md5.Hash, 0, result, 0, result.Length);
			return result;
		}

		/// <summary>
		/// This is an implementation of Algorithm 3 in the Pdf reference
		/// </summary>
		/// <param name="ownerPassword">Owner password in a byte array</param>
		/// <param name="userPassword">User password in a byte array</param>
		/// <param name="keyBitLength">Encryption key length</param>
		/// <param name="revision">Security Handler revision</param>
		/// <returns>Calculated O entry value</returns>
		private byte[] calculuateOValue(byte[] ownerPassword, byte[] userPassword, int keyBitLength, int revision)
		{
			byte[] encKeyBytes = getInitialOwnerPasswordKeyBytes(ownerPassword, keyBitLength, revision);
			byte[] result = new byte[32];
			Array.Copy(PadPassword(userPassword), 0, result, 0, result.Length);
			RC4(ref result, encKeyBytes);
			if (revision >= 3)
			{
				byte[] encKeyDeriv = new byte[encKeyBytes.Length];
				Array.Copy(result, 0, encKeyDeriv, 0, encKeyDeriv.Length);
				// Rounds 1 to 19 each use the key with every byte XORed by the round number; round
				// 0 gives the key unchanged, so the result is encrypted once with the plain key
				// and then once with each of the 20 XORed keys.
				for (int i = 0; i < 20; i++)
				{
					for (int j = 0; j < encKeyBytes.Length; j++)
					{
						encKeyDeriv[j] = (byte)(encKeyBytes[j] ^ i);
					}
					RC4(ref result, encKeyDeriv);
				}
			}
			return result;
		}

		/// <summary>
		/// This is an implementation of Algorithm 3 in the Pdf reference
		/// </summary>
		/// <param name="ownerPassword">Owner password in a byte array</param>
		/// <param name="firstDocIdValue">The first element of the document ID array</param>
		/// <param name="keyBitLength">Encryption key length</param>
		/// <param name="revision">Security Handler revision</param>
		/// <param name="oValue">The O entry value from the Encrypt dictionary</param>
		/// <param name="uValue">The U entry value from the Encrypt dictionary</param>
		/// <param name="pValue">The P entry value from the Encrypt dictionary</param>
		/// <param name="encryptMetadata">Whether the document metadata is to be encrypted</param>
		/// <returns>OwnerPassword object with the value of the owner password</returns>
		public OwnerPassword CheckOwnerPassword(byte[] ownerPassword,
			byte[] firstDocIdValue, int keyBitLength, int revision,
			byte[] oValue, byte[] uValue, int pValue, bool encryptMetadata)
		{
			byte[] encKeyBytes = getInitialOwnerPasswordKeyBytes(
			  ownerPassword, keyBitLength, revision);
			byte[] userPad;
			if (revision == 2)
			{
				userPad = new byte[32];
				Array.Copy(oValue, 0, userPad, 0, userPad.Length);
				RC4(ref userPad, encKeyBytes);
			}
			else if (revision >= 3)
			{
				userPad = new byte[32];
				Array.Copy(oValue, 0, userPad, 0, userPad.Length);
				byte[] encKeyDeriv = new byte[encKeyBytes.Length];
				// Undoes the encryption of O by running the XORed-key rounds from 19 down to 0,
				// the reverse of how the owner value is made.
				for (int i = 20 - 1; i >= 0; i--)
				{
					for (int j = 0; j < encKeyBytes.Length; j++)
					{
						encKeyDeriv[j] = (byte)(encKeyBytes[j] ^ i);
					}
					RC4(ref userPad, encKeyDeriv);
				}
			}
			else
			{
				throw new PdfPasswordException("Unsupported revision: " + revision);
			}
			// The recovered padded user password is checked in the normal way; the owner password
			// is valid only if that user check succeeds.
			UserPassword userPassword = CheckUserPassword(userPad, firstDocIdValue,
				keyBitLength, revision, oValue, uValue, pValue, encryptMetadata);
			return new OwnerPassword { Value = userPad, IsPassword = userPassword.IsPassword };
		}

		/// <summary>
		/// This is an implementation of Algorithm 5 in the Pdf reference
		/// </summary>
		/// <param name="generalKey">General encryption key</param>
		/// <param name="firstDocIdValue">The first element of the document ID array</param>
		/// <param name="revision">Security Handler revision</param>
		/// <returns>Byte array to be checked against the U entry value</returns>
		private byte[] calculateUValue(byte[] generalKey, byte[] firstDocIdValue, int revision)
		{
			if (revision == 2)
			{
				byte[] result = new byte[Padding.Length];
				Array.Copy(Padding, 0, result, 0, result.Length);
				RC4(ref result, generalKey);
				return result;
			}
			else if (revision >= 3)
			{
				byte[] result = new byte[32];
				MD5Managed md5 = new MD5Managed();
				md5.Initialize();
				// Hashes the 32-byte padding followed by the first document ID.
				md5.TransformBlock(Padding, 0, Padding.Length, Padding, 0);
				if (firstDocIdValue != null)
				{
					md5.TransformFinalBlock(firstDocIdValue, 0, firstDocIdValue.Length);
				}
				byte[] hash = md5.Hash;
				md5.Initialize();
				// Only the first 16 bytes carry the hash; the rest stay zero, and only those 16
				// bytes are compared in CheckUserPassword.
				Array.Copy(hash, 0, result, 0, 16);
				for (int i = 16; i < 32; i++) { result[i] = 0; }
				byte[] roundKey = new byte[generalKey.Length];
				for (int i = 0; i < 20; i++)
				{
					for (int j = 0; j < generalKey.Length; j++)
					{
						// Each round key is the general key with every byte XORed by the round
						// number, and has the same length as the general key.
						roundKey[j] = (byte)(generalKey[j] ^ i);
					}
					RC4(ref result, roundKey);
				}
				return result;
			}
			else
			{
				throw new PdfPasswordException(
				  "Unsupported standard security handler revision " + revision);
			}
		}

		/// <summary>
		/// This is an implementation of Algorithm 6 in the Pdf reference
		/// </summary>
		/// <param name="userPassword">User password in a byte array</param>
		/// <param name="firstDocIdValue">The first element of the document ID array</param>
		/// <param name="keyBitLength">Encryption key length</param>
		/// <param name="revision">Security Handler revision</param>
		/// <param name="oValue">The O entry value from the Encrypt dictionary</param>
		/// <param name="uValue">The U entry value from the Encrypt dictionary</param>
		/// <param name="pValue">The P entry value from the Encrypt dictionary</param>
		/// <param name="encryptMetadata">Whether the document metadata is to be encrypted</param>
		/// <returns>UserPassword object with the value of the user password</returns>
		public UserPassword CheckUserPassword(byte[] userPassword,
			byte[] firstDocIdValue, int keyBitLength, int revision,
			byte[] oValue, byte[] uValue, int pValue, bool encryptMetadata)
		{
			byte[] generalKey = calculateGeneralEncryptionKey(userPassword, firstDocIdValue,
				keyBitLength, revision, oValue, pValue, encryptMetadata);
			byte[] calculatedUValue = calculateUValue(generalKey, firstDocIdValue, revision);
			// Both revisions produce 32 bytes, so the U entry must be exactly 32 bytes long.
			if (uValue.Length != calculatedUValue.Length)
			{
				throw new PdfPasswordException(
				  "Improper U entry length; expected 32, is " + uValue.Length);
			}
			// Revision 2 compares all 32 bytes; later revisions compare only the first 16, since
			// the remainder is arbitrary.
			int max = (revision == 2) ? calculatedUValue.Length : 16;
			for (int i = 0; i < max; i++)
			{
				if (uValue[i] != calculatedUValue[i])
				{
					return new UserPassword { Value = null, IsPassword = false };
				}
			}
			byte[] paddedPassword = PadPassword(userPassword);
			return new UserPassword { Value = paddedPassword, IsPassword = true };
		}

		/// <summary>
		/// Applies the RC4 stream cipher to the bytes in place
		/// </summary>
		/// <param name="bytes">Data to encrypt or decrypt</param>
		/// <param name="key">Cipher key</param>
		private void RC4(ref byte[] bytes, byte[] key)
		{
			byte[] s = new byte[256];
			byte[] k = new byte[256];
			byte tmp;
			int i = 0;
			for (; i < 256; i++)
			{
				s[i] = (byte)i;
				// The key repeats to fill 256 bytes; an empty key throws DivideByZeroException.
				k[i] = key[i % key.GetLength(0)];
			}
			int j = 0;
			i = 0;
			for (; i < 256; i++)
			{
				j = (j + s[i] + k[i]) % 256;
				tmp = s[i];
				s[i] = s[j];
				s[j] = tmp;
			}
			i = j = 0;
			for (int x = 0; x < bytes.GetLength(0); x++)
			{
				i = (i + 1) % 256;
				j = (j + s[i]) % 256;
				tmp = s[i];
				s[i] = s[j];
				s[j] = tmp;
				int t = (s[i] + s[j]) % 256;
				// XORing with the keystream both encrypts and decrypts, so applying it again with
				// the same key gives the input back.
				bytes[x] ^= s[t];
			}
		}
	}
}
