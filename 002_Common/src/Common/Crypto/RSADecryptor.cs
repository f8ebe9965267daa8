/*
 * Decrypts license text that was RSA-encrypted in 512-bit blocks, with each block Base64-encoded,
 * using a key pair held as an XML string; GetLicenseDataFromString passes the input through
 * DecryptBytes and reads the resulting bytes as ASCII.
 */
using System;
using System.Security.Cryptography;

namespace Common.Crypto
{
    public class RSADecryptor
    {
        private string KeyPublicPrivate = "<RSAKeyValue><Modulus>MODULUS_PLACEHOLDER</Modulus><Exponent>EXPONENT_PLACEHOLDER</Exponent><P>P_PLACEHOLDER</P><Q>Q_PLACEHOLDER</Q><DP>DP_PLACEHOLDER</DP><DQ>DQ_PLACEHOLDER</DQ><InverseQ>INVERSEQ_PLACEHOLDER</InverseQ><D>D_PLACEHOLDER</D></RSAKeyValue>";

        public String GetLicenseDataFromString(string data)
        {
            byte[] dataBytes  = this.DecryptBytes (data, 512, this.KeyPublicPrivate);

            return System.Text.Encoding.ASCII.GetString (dataBytes);
        }


        /// <summary>
        /// Decrypt Base64 encoded blocks with the given key size.
        /// 
        /// The key string is required to be in XML.
        /// </summary>
        private byte[] DecryptBytes (string inputString, int dwKeySize, string xmlString)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider (dwKeySize);
            rsa.FromXmlString (xmlString);

            // Length in characters of one Base64 block for the key's ciphertext size: 512 bits
            // gives 64 bytes, 64 % 3 is 1, so the length is 21 * 4 + 4 = 88 characters including
            // padding.
            int base64BlockSize = ((dwKeySize / 8) % 3 != 0) ? (((dwKeySize / 8) / 3) * 4) + 4 : ((dwKeySize / 8) / 3) * 4;
            // Integer division, so any characters after the last full block are not read.
            int iterations      = inputString.Length / base64BlockSize;
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList ();

            for (int i = 0; i < iterations; i++)
            {
                byte[] encryptedBytes   = System.Convert.FromBase64String (inputString.Substring (base64BlockSize * i, base64BlockSize));
                // The true argument selects OAEP padding, and each block's plaintext is appended
                // in input order.
                arrayList.AddRange (rsa.Decrypt (encryptedBytes, true));
            }

            return arrayList.ToArray (System.Type.GetType ("System.Byte")) as byte[];
        }
    }
}
