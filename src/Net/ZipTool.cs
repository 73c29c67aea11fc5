/*
 * Inflates zlib data from a slice of zipData into scrData, which is reallocated when it is null or
 * shorter than scrSize. Returns true only when exactly scrSize bytes come out; a short stream or
 * corrupt data (InvalidDataException) gives false, and a scrSize of 0 gives true.
 */
using System.IO;
using System.IO.Compression;

namespace MyTest
{
    // Unzips the zlib data the login server sends (the partition info, the server list)
    public class ZipTool
    {
        static public bool RestoreZipData(byte[] zipData, int beginPos, int zipSize, ref byte[] scrData, int scrSize)
        {
            if (scrData == null || scrData.Length < scrSize)
            {
                scrData = new byte[scrSize];
            }
            try
            {
                using (ZLibStream stream = new ZLibStream(new MemoryStream(zipData, beginPos, zipSize), CompressionMode.Decompress))
                {
                    int size = 0;
                    // Starts at 1 so the loop runs at least once; a read of 0 means the stream has
                    // ended.
                    int readSize = 1;
                    while (size < scrSize && readSize > 0)
                    {
                        readSize = stream.Read(scrData, size, scrSize - size);
                        size += readSize;
                    }
                    return size == scrSize;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }
    }
}
