/*
 * Immutable progress data passed to Handler's ProcessRequestEvent: the run's sequence GUID, a
 * message and a status. The two-argument constructor leaves Status null. Handler.Log always
 * supplies a status: empty for plain messages and a caller-given code such as "F" for failures.
 */
using System;

namespace UnionMallSync
{
    public class ProcessArgs : EventArgs
    {
        private string _processMessage;
        private Guid _executeSequence;
        private string _status;

        public ProcessArgs(Guid sequence, string processMessage)
        {
            _executeSequence = sequence;
            _processMessage = processMessage;
        }
        public ProcessArgs(Guid sequence, string processMessage,string status)
        {
            _executeSequence = sequence;
            _processMessage = processMessage;
            _status = status;
        }

        public string ProcessMessage
        {
            get
            {
                return _processMessage;
            }
        }

        public Guid ExecuteSequence
        {
            get { return _executeSequence; }
        }

        public string Status
        {
            get { return _status; }
        }
    }
}
