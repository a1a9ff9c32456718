using Android.App;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>The types of the pending message boxes; one box of each type at a time.</summary>
    public enum MsgType
    {
        Error,
    }

    /// <summary>
    /// An activity with a transparent theme that only hosts the pending message boxes when none of the app's
    /// activities is in the foreground.
    /// </summary>
    [Activity(Theme = "@style/Theme.Transparent")]
    public class TransparentMsgBoxActivity : MessageBoxActivity
    {
    }
}
