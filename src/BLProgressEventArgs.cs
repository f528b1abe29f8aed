namespace EvnoTia.Common
{
    public delegate void BLProgressEventHandler(BLProgressEventArgs e);

    /// <summary>
    /// One progress report. A handler sets Cancel to ask the reader that raised it to stop.
    /// </summary>
    public class BLProgressEventArgs
    {
        public enum enumProgressStatus { Started, Progress, Completed, Error }

        public enumProgressStatus Status { get; private set; }
        public string Caption { get; private set; }
        public string ProgressMessage { get; private set; }
        public int Max { get; private set; }
        public int Pos { get; private set; }
        public bool Cancel { get; set; }

        public BLProgressEventArgs(enumProgressStatus status, string caption, string progressMessage, int max, int pos)
        {
            Status = status;
            Caption = caption;
            ProgressMessage = progressMessage;
            Max = max;
            Pos = pos;
        }
    }
}
