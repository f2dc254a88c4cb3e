/*
 * Declares a callback contract that takes a filename and returns a flag.
 */
namespace fmachenResult;

public interface ionProgressListener
{
    bool ionProgress(string filename);
}
