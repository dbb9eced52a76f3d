/*
 * Small extension helpers: render a BitArray as a string of '1' and '0' characters in index order,
 * split a ushort into its low and high bytes, and read slots 12 and 13 of an RPGAdata gain array.
 */
using System.Collections;
using System.Text;
using ThriftDataServer;


namespace DataServer
{
    static class ExtensionMethods
    {
        public static string ToBitString(this BitArray array)
        {
            StringBuilder bin = new StringBuilder();
            foreach(bool item in array)
            {
                bin.Append(item ? "1" : "0");
            }
            return bin.ToString();
        }

        // PacketProcessorTypes.Lo()
        public static byte Lo(this ushort number)
        {
            return (byte)(number);
        }

        // PacketProcessorTypes.Hi()
        public static byte Hi(this ushort number)
        {
            // Shifting right by 8 drops the low byte, so 0x1234 gives 0x12.
            return (byte)(number >> 8);
        }

        public static double QSADCoffset(this RPGAdata pgadata)
        {
            return pgadata.PGAgain[12];
        }

        public static double QSADCgain(this RPGAdata pgadata)
        {
            return pgadata.PGAgain[13];
        }
    }
}
