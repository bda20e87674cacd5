/*
 * Always reports itself supported, with no switchable state: setStatus returns false and getStatus
 * returns None. On a user logon event, it has the OSD request responder, created once in the
 * constructor, launch its process asynchronously. Every other event is ignored.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.ImController.EventLogging;
using Evritra.Modern.ImController.EventLogging.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    class OSDControl : BaseControl
    {
        private OSDRequestResponder _osdrequestResponder;

        public OSDControl(bool gameModeSupport)
            : base(getSupport(), gameModeSupport)
        {
            _osdrequestResponder = new OSDRequestResponder();
        }
       

        public static bool getSupport()
        {
            return true;
        }

        public override string getName()
        {
            return "OSDControl";

        }


        public override bool HandleEvent(EventType evtype)
        {
            if (isSupport() != true)
                return true;
            if (evtype == EventType.UserLogon)
            {
                // Called without waiting on it, so HandleEvent returns true at once.
                _osdrequestResponder.LaunchOSDProcessAsync();
            }
            return true;
        }

        public override bool setStatus(OP_TYPE optype)
        {
            return false;
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }
    }
}
