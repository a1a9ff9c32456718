/*
 * A problem message text with the tour stop type, an incomplete-stop flag and a checklist number,
 * the last three read-only outside the class.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    public sealed class ProblemMessage : IProblemMessage
    {
        public string Message { get; set; }

        public ProblemMessageTourStopType ProblemMessageTourStopType { get; private set; }
        public bool SetTourStopIncomplete { get; private set; }
        public long CheckListNumber { get; private set; }
    }
}
