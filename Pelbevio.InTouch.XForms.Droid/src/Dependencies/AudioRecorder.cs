/*
 * Records microphone audio to a new file in the system temp directory through an Android
 * MediaRecorder. StartRecording builds and configures a fresh recorder, names the output file,
 * then prepares and starts it. StopRecording stops and releases that recorder. AudioFilePath and
 * AudioFileName always describe the file from the latest StartRecording call.
 */
using System;
using System.IO;
using Android.Media;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    internal sealed class AudioRecorder : IAudioRecorder, IDisposable
    {
        private const string AudioFileNamePrefix = "InTouchMsgAudioFile";
        private MediaRecorder recorder;
        private string fileExtension;

        public string AudioFilePath { get; private set; }
        public string AudioFileName { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// MediaRecorder requires this order: source, format and encoder first, then the output
        /// file, then Prepare, then Start.
        /// </summary>
        public void StartRecording()
        {
            PrepareM4AAudioRecorder();
            PrepareAudioFile();

            recorder.Prepare();
            recorder.Start();
        }

        public void StopRecording()
        {
            recorder.Stop();
            recorder.Release();
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            recorder?.Dispose();
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        private void PrepareM4AAudioRecorder()
        {
            // Releases a recorder left from an earlier recording before replacing it, so repeated
            // starts do not hold several native recorders.
            recorder?.Release();
            recorder = new MediaRecorder();
            recorder.SetAudioSource(AudioSource.Mic);
            recorder.SetOutputFormat(OutputFormat.Mpeg4);
            recorder.SetAudioEncoder(AudioEncoder.Aac);
            fileExtension = ".aac";
        }

        private void PrepareAudioFile()
        {
            // The name is the prefix, the local time as a Windows file-time tick count, and
            // ".aac", so starts at different ticks get distinct files.
            AudioFileName = $"{AudioFileNamePrefix}{DateTime.Now.ToFileTime()}{fileExtension}";
            AudioFilePath = Path.Combine(Path.GetTempPath(), AudioFileName);
            recorder.SetOutputFile(AudioFilePath);
        }
    }
}
