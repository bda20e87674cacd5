// Stand-in for the plug-in host's client SDK: the result codes a plug-in reports in FailureData.ResultCode.
namespace Evritra.Modern.ImController.ImClient.Models
{
    public enum ResultCode
    {
        Success = 0
    }
}
