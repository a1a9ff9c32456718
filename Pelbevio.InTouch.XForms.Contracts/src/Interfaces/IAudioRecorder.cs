/*
 * Records audio between StartRecording and StopRecording, and AudioFilePath tells where it is
 * written.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IAudioRecorder
    {
        string AudioFilePath { get; }
        void StartRecording();
        void StopRecording();
    }
}
