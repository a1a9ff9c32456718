namespace Pelbevio.InTouch.XForms.Droid;

using Android.Runtime;

public partial class Resource
{
    public partial class Style
    {
        static Style()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        private Style()
        {
        }
    }
}
