/*
 * Describes a span of a file by its name, its start position and its length in bytes; the
 * constructor sets all three, and each stays publicly writable afterwards.
 */
namespace PhotoApp.Tool
{
    public class FileSegmentInfo
    {
        public string FileName
        {
            get;set;
        }
        public long  StartPosition
        {
            get;set;
        }
        public long ByteLength
        {
            get;set;
        }

        public FileSegmentInfo(string fileName, long startPosition, long byteLength)
        {
            FileName = fileName;
            StartPosition = startPosition;
            ByteLength = byteLength;
        }
    }
}
