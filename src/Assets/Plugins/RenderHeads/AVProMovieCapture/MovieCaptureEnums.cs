/*
 * Capture options: file writer backends, image sequence format, stereo frame packing, and the
 * condition that stops a capture.
 */
namespace RenderHeads.Media.AVProMovieCapture
{
    public enum FileWriterType
    {
        AVI,
        MediaFoundation,
        PNG
    }

    public enum ImageSequenceFormat
    {
        PNG
    }

    public enum StereoPacking
    {
        None,
        TopBottom,
        LeftRight
    }

    public enum StopMode
    {
        None,
        FramesEncoded,
        SecondsEncoded,
        SecondsElapsed
    }
}
