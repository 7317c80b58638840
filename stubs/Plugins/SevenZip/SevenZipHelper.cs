// Stands in for the game's SevenZip (LZMA SDK) helper: compresses one file into the .lzma format
// (5 property bytes, the 8-byte length, then the LZMA data) and back, handing the work on to
// SharpCompress's LZMA coder.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public delegate void ProgressDelegate(long inSize, long outSize);

    public static class SevenZipHelper
    {
        private const int Dictionary = 1 << 23;

        /// <summary>Compresses INFILE into OUTFILE; PROGRESS (may be null) hears the sizes when done.</summary>
        public static void Zip(string inFile, string outFile, ProgressDelegate progress)
        {
            using (var input = File.OpenRead(inFile))
            using (var output = File.Create(outFile))
            {
                var lzma = new LzmaStream(new LzmaEncoderProperties(false, Dictionary), false, output);
                byte[] props = lzma.Properties;
                output.Write(props, 0, props.Length);
                output.Write(BitConverter.GetBytes(input.Length), 0, 8);
                input.CopyTo(lzma);
                lzma.Dispose();
                progress?.Invoke(input.Length, output.Length);
            }
        }

        /// <summary>Decompresses INFILE (written by Zip) into OUTFILE, copying BUFFERSIZE bytes at a time.</summary>
        public static void Unzip(string inFile, string outFile, int bufferSize)
        {
            using (var input = File.OpenRead(inFile))
            using (var output = File.Create(outFile))
            {
                byte[] props = new byte[5];
                byte[] size = new byte[8];
                if (input.Read(props, 0, 5) != 5 || input.Read(size, 0, 8) != 8)
                {
                    throw new InvalidDataException("Not an LZMA file: " + inFile);
                }
                long outSize = BitConverter.ToInt64(size, 0);
                using (var lzma = new LzmaStream(props, input, input.Length - 13, outSize))
                {
                    lzma.CopyTo(output, Math.Max(bufferSize, 4096));
                }
            }
        }
    }
}
