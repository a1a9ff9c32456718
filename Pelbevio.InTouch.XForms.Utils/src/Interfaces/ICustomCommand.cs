using System.Windows.Input;

namespace Pelbevio.InTouch.XForms.Utils.Interfaces
{
    /// <summary>
    /// Adds a call that raises the CanExecute change.
    /// </summary>
    public interface ICustomCommand : ICommand
    {
        void ChangeCanExecute();
    }

    /// <summary>
    /// A command whose parameter is of type T.
    /// </summary>
    public interface ICustomCommand<T> : ICustomCommand
    {
    }
}
