//===========================================================================
internal static class ByteTransform
{
    //-----------------------------------------
    public static byte[] ApplyKeystream(byte[] key, byte[] buffer)
    {
        byte keyMix = key[1];
        int size = buffer.Length;
        byte previous = (byte)(size + 0x0B ^ keyMix + 0x07);
        uint nVal = (uint)(key[0] + ((key[2] << 8) + (previous << 3)));
        ushort bVal = 0;

        for (int i = 0; i < size; i++)
        {
            if ((i & 1) == 0)
            {
                nVal = nVal * 0x343fd + 0x269ec3;
                bVal = (ushort)(nVal >> 0x10);
            }

            byte byteval = (byte)bVal;
            bVal = (ushort)(bVal >> 8);

            byte current = buffer[i];

            buffer[i] = (byte)(current ^ keyMix ^ (byte)((previous + 0x03) & 0xff) ^ byteval);
            previous = current;
        }

        return buffer;
    }
}
