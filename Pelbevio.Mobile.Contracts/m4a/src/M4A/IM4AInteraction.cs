using System;

namespace Pelbevio.Mobile.Contracts.M4A
{
    /// <summary>
    /// A screen (activity) as its presenter sees it: navigation to other interactions, its sub-interactions
    /// (fragments), its parameter bundle and result, and its UI thread.
    /// </summary>
    public interface IM4AInteraction
    {
        event EventHandler<ActivityResultEventArgs> ActivityResult;

        /// <summary>
        /// Opens the interaction that implements the given interface; a requestCode other than -1 asks for
        /// a result through ActivityResult.
        /// </summary>
        void StartInteraction(Type type, object parameter, int requestCode = -1);

        void RunOnInteractionThread(Action action);

        T GetSubInteraction<T>() where T : class;

        void ShowSubInteraction(object subInteraction);

        void ShowMainInteraction(bool loggedin);

        void FinishInteraction();

        void ApplicationQuit();

        object GetParameterBundle();

        void SetResult(object bundle, bool result = true);
    }
}
