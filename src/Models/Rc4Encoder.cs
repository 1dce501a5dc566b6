using System;

namespace Multi_product_Licensing.Models
{
    /// <summary>
    /// RC4 stream cipher over characters treated as byte values, with hex text as the encrypted
    /// form. The key schedule is static state reset on every call, so calls must not run
    /// concurrently.
    /// </summary>
    public class Rc4Encoder
    {

        const int N = 256;   // state size in bytes
        static int[] _sbox;
        static string _password;

        /// <summary>
        /// Key schedule: the password is repeated to fill 256 slots, so a 5-character password
        /// repeats every 5 slots.
        /// </summary>
        static void Initialize()
        {
            _sbox = new int[N];
            int[] key = new int[N];
            int passwordLength = _password.Length;
            if (passwordLength <= 0)
                return;

            // Initialise sbox with pseudo-random byte stream */
            for (int n = 0; n < N; n++)
            {
                key[n] = _password[n % passwordLength];
                _sbox[n] = n;
            }
            int idx = 0;
            // further randomise sbox using key */
            for (int n = 0; n < N; n++)
            {
                // The modulo keeps the index in range even for password characters above 255.
                idx = (idx + _sbox[n] + key[n]) % N; /* rand only from 0..255 */
                // swap the values of the sbox */
                int tmp = _sbox[n];
                _sbox[n] = _sbox[idx];
                _sbox[idx] = tmp;
            }
        }

        /// <summary>
        /// text must be an even-length hex string; an odd length makes Substring throw. The output
        /// has half as many characters as the input.
        /// </summary>
        public static string Decrypt(string text, string password)
        {
            _password = password;
            // convert from hex
            System.Text.StringBuilder combinedStr = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i += 2)
            {
                int toInt = Convert.ToInt32(text.Substring(i, 2), 16);
                combinedStr.Append(Convert.ToChar(toInt));
            }
            text = combinedStr.ToString();

            // initialise sbox with key */
            Initialize();

            int i1 = 0, j = 0, k = 0, n = 0;
            System.Text.StringBuilder decodedTxt = new System.Text.StringBuilder();
            // The keystream restarts from a fresh schedule on every call, so Decrypt uses the same
            // keystream as the matching Encrypt.
            for (int idx = 0; idx < text.Length; idx++)
            {
                // increment i */
                i1 = (i1 + 1) % N;
                j = (j + _sbox[i1]) % N;
                // swap the values of _sbox[i1] and _sbox[j] */
                int tmp = _sbox[i1];
                _sbox[i1] = _sbox[j];
                _sbox[j] = tmp;
                // select a byte from the stream */
                n = _sbox[(_sbox[i1] + _sbox[j]) % N];
                // xor the byte with the encrypted text */
                k = text[idx] ^ n;
                // convert the byte to a character */
                decodedTxt.Append(Convert.ToChar(k));
            }
            return decodedTxt.ToString();
        }

        /// <summary>
        /// The output is two uppercase hex digits per input character: a character of value 10
        /// becomes "0A", and 3 characters give 6 digits. Round trips hold for characters 0 to 255.
        /// </summary>
        public static string Encrypt(string text, string password)
        {
            _password = password;
            // initialise _sbox with key */
            Initialize();

            int i1 = 0, j = 0, n = 0;
            System.Text.StringBuilder encStr = new System.Text.StringBuilder();
            for (int idx = 0; idx < text.Length; idx++)
            {
                // increment i */
                i1 = (i1 + 1) % N;
                j = (j + _sbox[i1]) % N;
                // swap the values of _sbox[i1] and _sbox[j] */
                int tmp = _sbox[i1];
                _sbox[i1] = _sbox[j];
                _sbox[j] = tmp;

                // select a byte from the stream */
                n = _sbox[(_sbox[i1] + _sbox[j]) % N];
                // xor the byte with the encrypted text */
                int k = text[idx] ^ n;
                // convert the byte to a character */
                encStr.Append(Convert.ToChar(k));
            }

            // convert to hex
            System.Text.StringBuilder combinedStr = new System.Text.StringBuilder();
            int i = 0;
            for (; i < encStr.Length; i++)
            {
                int toInt = Convert.ToInt32(encStr[i]);
                combinedStr.Append(string.Format("{0:X2}", toInt));
            }

            return combinedStr.ToString();
        }
    }
}
