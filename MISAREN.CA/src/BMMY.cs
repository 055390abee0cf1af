/*
 * Computes an eight-digit decimal check code over a fixed-layout record. The constructor packs
 * eight string fields into a 142-byte record and two of them into a 16-byte key. getBMMY passes
 * both to GENBMMY, which chains the record through TEA encryption in 8-byte blocks, XOR-ing each
 * block into the previous ciphertext. change_to_digital then turns the first four bytes of the
 * final block into eight decimal digits.
 */
using System;

namespace MISAREN.CA
{
    public class BMMY
    {
        /// <summary>
        /// Fixed record length: the padded field widths 20+16+15+30+15+30+8+8 add up to exactly
        /// 142.
        /// </summary>
        private byte[] input = new byte[142];
        /// <summary>
        /// Holds the two trailing record fields (8+8 bytes), so the key is always full and never
        /// needs GENBMMY's 0x11 padding.
        /// </summary>
        private byte[] key = new byte[16];

        /// <summary>
        /// Each field is padded to its width but never truncated, so a longer value makes InputStr
        /// exceed 142 characters and the copy loop below throws IndexOutOfRangeException.
        /// </summary>
        public BMMY(string SXMXZH, string SXFSJE, string SXSKHH, string SXSKZH, string SXFKHH, string SXFKZH, string SXSQLS, string SXSQSJ)
        {
            String InputStr = "";
            String keyStr = "";
            InputStr += SXMXZH.ToString().PadRight(20, ' ');
            // Dots are stripped before zero-padding, e.g. "12.50" becomes "1250" and then
            // "0000000000001250".
            InputStr += SXFSJE.ToString().Replace(".", "").PadLeft(16, '0');
            InputStr += SXSKHH.ToString().PadRight(15, ' ');
            InputStr += SXSKZH.ToString().PadRight(30, ' ');
            InputStr += SXFKHH.ToString().PadRight(15, ' ');
            InputStr += SXFKZH.ToString().PadRight(30, ' ');
            InputStr += SXSQLS.ToString().Replace(".", "").PadLeft(8, '0');
            InputStr += SXSQSJ.ToString().PadRight(8, ' ');

            keyStr += SXSQLS.ToString().Replace(".", "").PadLeft(8, '0');
            keyStr += SXSQSJ.ToString().PadRight(8, ' ');

            // The cast keeps only each char's low 8 bits, so non-Latin-1 characters lose their
            // high byte.
            for (int i = 0; i < InputStr.Length; i++)
                input[i] = (byte)InputStr[i];
            for (int i = 0; i < keyStr.Length; i++)
                key[i] = (byte)keyStr[i];
        }
        public String getBMMY()
        {
            return GENBMMY(input, input.Length, key, key.Length);
        }

        /// <summary>
        /// Reads the first four bytes as a big-endian unsigned value. Only the first 4 of the 8
        /// bytes count.
        /// </summary>
        private string change_to_digital(byte[] caData)
        {
            int i, Integer;
            UInt32[] caEncData = new UInt32[2];
            UInt32 tmp, digital;

            Integer = 0;
            UInt32 HEX_256 = 256;
            for (i = 0; i < 1; i++)
            {
                digital = caData[Integer++];
                tmp = caData[Integer++];
                digital *= HEX_256;
                digital += tmp;
                tmp = caData[Integer++];
                digital *= HEX_256;
                digital += tmp;
                tmp = caData[Integer++];
                digital *= HEX_256;
                digital += tmp;
                caEncData[i] = digital;
            }

            string retStr = caEncData[0].ToString();
            // Keeps the last eight decimal digits or left-pads with zeros, e.g. 4294967295 gives
            // "94967295" and 255 gives "00000255".
            if (retStr.Length > 8)
                retStr = retStr.Substring(retStr.Length - 8);
            else
                retStr = retStr.PadLeft(8, '0');

            return retStr;
        }


        /// <summary>
        /// Encrypts one 8-byte block under a 16-byte key and returns a new array, leaving indata
        /// unchanged.
        /// </summary>
        private byte[] tea_enc(byte[] indata, byte[] key)
        {
            UInt32[] ub = new UInt32[2];
            UInt32[] ky = new UInt32[4];
            UInt32 tmp1, tmp, y, z, delta, sum;
            int i, j, k;
            byte[] cipher_ctr = new byte[8];
            UInt32 HEX_256 = 256;

            j = 0;
            k = 0;
            // Packs the block into two big-endian 32-bit words, then packs the key into four such
            // words below.
            for (j = 0; j < 2; j++)
            {
                tmp = indata[k++];
                tmp1 = indata[k++];
                tmp *= HEX_256;
                tmp += tmp1;
                tmp1 = indata[k++];
                tmp *= HEX_256;
                tmp += tmp1;

                tmp1 = indata[k++];
                tmp *= HEX_256;
                tmp += tmp1;
                ub[j] = tmp;
            }
            k = 0;
            for (j = 0; j < 4; j++)
            {
                tmp = key[k++];
                tmp1 = key[k++];
                tmp *= HEX_256;
                tmp += tmp1;
                tmp1 = key[k++];
                tmp *= HEX_256;
                tmp += tmp1;
                tmp1 = key[k++];
                tmp *= HEX_256;
                tmp += tmp1;
                ky[j] = tmp;
            }
            y = ub[0];
            z = ub[1];
            sum = 0;
            delta = 0x9E3779B9;
            i = 32;
            // Runs 32 rounds, letting uint addition and shifts wrap modulo 2^32.
            while (i-- > 0)
            {
                sum += delta;
                y += ((z << 4) + ky[0]) ^ (z + sum) ^ ((z >> 5) + ky[1]);

                z += ((y << 4) + ky[2]) ^ (y + sum) ^ ((y >> 5) + ky[3]);

            }



            // Writes y and z back in big-endian order, the mirror of the packing above.
            cipher_ctr[3] = (byte)y;
            y = y / HEX_256;
            cipher_ctr[2] = (byte)y;
            y = y / HEX_256;
            cipher_ctr[1] = (byte)y;
            y = y / HEX_256;
            cipher_ctr[0] = (byte)y;

            cipher_ctr[7] = (byte)z;
            z = z / HEX_256;
            cipher_ctr[6] = (byte)z;
            z = z / HEX_256;
            cipher_ctr[5] = (byte)z;
            z = z / HEX_256;
            cipher_ctr[4] = (byte)z;

            return cipher_ctr;
        }
        private string GENBMMY(byte[] indata, int dlen, byte[] key, int klen)
        {
            int i, p, np, n0, dnum, knum;
            byte[] Key = new byte[8 + 8];
            byte[] buf = new byte[8];
            byte[] xor = new byte[8];

            for (i = 0; i < 8; i++)
            {
                buf[i] = 0;
                xor[i] = 0;
            }
            dnum = dlen;
            knum = klen;
            if (dnum <= 0) 	//数据为空
            {
                return "";
            }
            if (knum < 0) 	//数据为空
            {
                return "";
            }
            // Keys shorter than 16 bytes are filled up with 0x11, and anything past 16 bytes is
            // ignored.
            if (knum >= 16)
            {
                for (i = 0; i < 16; i++)
                    Key[i] = key[i];
            }
            else
            {
                for (i = 0; i < knum; i++)
                    Key[i] = key[i];
                n0 = 16 - knum;
                np = knum;
                for (i = 0; i < n0; i++)
                {
                    Key[knum + i] = 0x11;
                }
            }

            // For the 142-byte record there are 17 full blocks (n0) and a 6-byte tail (np)
            // starting at offset 136.
            n0 = dnum / 8;
            np = dnum % 8;
            p = dnum - np;
            for (i = 0; i < 8; i++)
            {
                buf[i] = 0;
            }
            if (np != 0)
            {
                for (i = 0; i < np; i++)
                {
                    buf[i] = indata[p++];
                }
                for (i = 0; i < 8; i++)
                {
                    xor[i] = 0;
                }
            }
            p = i = 0;
            // Chaining: each 8-byte block is XOR-ed into the previous ciphertext and the result is
            // encrypted again, starting from a zero block.
            while (i < n0)
            {
                for (int j = 0; j < 8; j++)
                {
                    xor[j] ^= indata[p++];
                }
                xor = tea_enc(xor, Key);
                i++;
            }
            p = 0;
            // The tail was copied into a zero-filled buf, so it is processed as one more block
            // padded with zeros.
            if (np != 0)
            {
                for (int j = 0; j < 8; j++)
                {
                    xor[j] ^= buf[p++];
                }
                xor = tea_enc(xor, Key);
            }
            return change_to_digital(xor);
        }

    }
}
