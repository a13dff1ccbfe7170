/*
 * Wraps the framework's GZipStream to decompress a stream into a byte array, or to compress a byte
 * array into a stream, in 4096-byte blocks. After each block it raises the static Status event
 * with the totals and a percentage.
 */
using System;
using System.IO.Compression;

namespace System.IO.Xceed
{
    /// <summary>
    /// Compresses and decompresses data in GZip format and reports its progress
    /// </summary>
    public static class GZip
    {
        const int BLOCKSIZE = 4096;

        public delegate void StatusEvent(int total, int current, int progress);
        public static event StatusEvent Status;

        private static void OnStatus(long total, long current)
        {
            // The percentage uses integer division: total 8192 and current 4096 give 50, and a
            // total of 0 reports 100.
            if (Status != null)
                Status((int)total, (int)current, total > 0 ? (int)(current * 100 / total) : 100);
        }

        public static byte[] Decompress(Stream stream)
        {
            // Progress is measured on the compressed input position, so a stream that cannot seek
            // reports 0 for both total and current.
            long total = stream.CanSeek ? stream.Length : 0;
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(stream, CompressionMode.Decompress, true))
            {
                byte[] block = new byte[BLOCKSIZE];
                int read;
                while ((read = gz.Read(block, 0, block.Length)) > 0)
                {
                    ms.Write(block, 0, read);
                    OnStatus(total, stream.CanSeek ? stream.Position : 0);
                }
            }
            OnStatus(total, total);
            return ms.ToArray();
        }

        public static void Compress(Stream stream, byte[] data)
        {
            using (GZipStream gz = new GZipStream(stream, CompressionMode.Compress, true))
            {
                for (int i = 0; i < data.Length; i += BLOCKSIZE)
                {
                    gz.Write(data, i, Math.Min(BLOCKSIZE, data.Length - i));
                    // For 10000 bytes this reports 4096, 8192 and 10000, that is 40, 81 and 100
                    // percent.
                    OnStatus(data.Length, i + Math.Min(BLOCKSIZE, data.Length - i));
                }
            }
        }
    }
}
