// Stand-in for the maker's multimedia core contracts: which part of the camera background-blur profile a
// write to the blur SDK (RtsBgBlur.dll SetBlurProfile) changes. stubs/native/RtsBgBlur.c uses the same numbers.
namespace Evritra.Multimedia.Contracts.Core
{
    public enum BgDataKey
    {
        BlurEnable = 0,
        BlurProfile = 1
    }
}
