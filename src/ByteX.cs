/*
 * Builds one outgoing protocol frame in a fixed-size buffer and sends it. The frame holds three
 * header bytes, a two-byte length, fixed bytes 0 and 2, two ID bytes, a two-byte command, a
 * payload from offset 11, an XOR check byte at Len-2 and an end marker at Len-1.
 */
using System;

namespace digiMIX18
{
    public class ByteX
    {
        public byte[] data;
        public int lenth;
        public ByteX(int Len, int CMD,int HighLocal_ID=0 ,int LowLocal_ID = 0)
        {
            this.lenth = Len;
            this.data = new byte[Len];

            data[0] = FinalConst.UTRAL_H0;
            data[1] = FinalConst.UTRAL_H1;
            data[2] = FinalConst.UTRAL_H2;

            // Length is big-endian over two bytes, so Len 300 gives 1 and 44.
            data[3] = (byte)(Len / 256);
            data[4] = (byte)(Len % 256);

            data[5] = 0;
            data[6] = 2;

            data[7] = (byte)HighLocal_ID;
            data[8] = (byte)LowLocal_ID;
            
            data[9] = (byte)(CMD / 256);
            data[10] = (byte)(CMD % 256);

            data[Len-1] = FinalConst.UTRAL_End;
        }

        /// <summary>
        /// The payload must fit between offset 11 and the check byte, so package.Length can be at
        /// most Len-13.
        /// </summary>
        public byte[] GetDataWithSourceAndCheckData(byte[] package)
        {
            Array.Copy(package,0,data,11,package.Length);
            // The check byte is the XOR of every byte before it, plus the end marker; it is seeded
            // with data[0], so its own old value never counts.
            int sum = lenth - 2;
            data[sum] = data[0];
            for (int i = 1; i < sum; i++)
            {
                data[sum] ^= data[i];
            }
            data[sum] ^= data[lenth - 1];
            return data;
        }

        public byte[] GetDataWithoutSourceAndCheckData()
        {
            int sum = lenth - 2;
            data[sum] = data[0];
            for (int i = 1; i < sum; i++)
            {
                data[sum] ^= data[i];
            }
            data[sum] ^= data[lenth - 1];
            return data;
        }

        public void sendData()
        {
            CMDSender.Sendbyte(data);
        }
    }
}
