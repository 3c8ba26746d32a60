/*
 * Holds a sync's progress as an integer that starts at zero, plus a free-text message; neither
 * value is checked or limited.
 */
namespace EldaTia.App.Core.Sync
{
    public class SyncProgress
    {
        private int progress = 0;
        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        private string message;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }//class
}//ns
