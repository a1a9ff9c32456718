using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IThumbnailService
    {
        Task CleanAsync();
    }
}
