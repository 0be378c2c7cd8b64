/*
 * Immutable snapshot of one download's progress; DownloadFileAsync builds a new one after each
 * chunk it writes and hands it to an IProgress. Each value is set once in the constructor and only
 * read afterwards.
 */
namespace TorreNo
{
    public class DownloadProgressData
    {
        public DownloadProgressData(int percent, long bytesReceived, long? totalBytes, double speedKBps, bool isSlow)
        {
            Percent = percent;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
            SpeedKBps = speedKBps;
            IsSlow = isSlow;
        }

        public int Percent { get; }
        public long BytesReceived { get; }
        /// <summary>Null when the server does not send the length.</summary>
        public long? TotalBytes { get; }
        public double SpeedKBps { get; }
        public bool IsSlow { get; }
    }
}
