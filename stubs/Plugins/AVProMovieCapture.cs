// Stand-in for RenderHeads AVPro Movie Capture (not its code): only the members the game calls. A capture encodes
// nothing: it keeps whether it is capturing, and when it stops it writes its output file (the folder and the forced
// file name as set) empty, creating the folder. Its enums are in src/Assets/Plugins.
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureFromCamera : MonoBehaviour
    {
        public string _outputFolderPath;
        public string _forceFilename;
        bool _capturing;

        public void StartCapture() => _capturing = true;

        public void StopCapture(bool skipPendingFrames)
        {
            if (!_capturing) return;
            _capturing = false;
            Directory.CreateDirectory(_outputFolderPath);
            File.WriteAllBytes(Path.Combine(_outputFolderPath, _forceFilename), new byte[0]);
        }
    }
}
