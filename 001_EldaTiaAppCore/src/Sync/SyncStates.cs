/*
 * Records whether a sync is OK, failed or running, along with a message; the state starts as OK,
 * the enum's first value.
 */
namespace EldaTia.App.Core.Sync
{
    public class SyncStates
    {
        public enum State
        {
            OK,
            ERROR,
            RUN
        }

        private State _currentState;
        public State CurrentState
        {
            get { return _currentState; }
            set { _currentState = value; ; }
        }


        private string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

    }//class
}//ns
