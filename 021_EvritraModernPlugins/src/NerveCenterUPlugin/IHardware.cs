using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.Hardwareinfo;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    internal interface IHardware
    {
        CapabilityResponse GetCapability();

        HardWareMachineInfoResponseCS GetMachineInfomation();

        GetDynamicInfoResponseCS2 GetDynamicInfo2();

        string HandleRequest(string command, string request);
    }
}
