// Stand-in for the plug-in host's client SDK: the interface the host calls on every plug-in.
using System;
using System.Threading;

namespace Evritra.Modern.ImController.ImClient.Plugin
{
    public interface IPlugin
    {
        string HandleEvent(string eventReaction);

        string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent);
    }
}
