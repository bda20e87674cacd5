namespace GenericMessagingPlugin.Services.Repositories
{
    /// <summary>The machine's description, read by the desktop agent's MachineInformationAgent (the one implementation both sides use).</summary>
    public class MachineInformationAgent : Evritra.Messaging.Desktop.Ui.Services.MachineInformationAgent, IMachineInformationAgent
    {
        private static readonly MachineInformationAgent _shared = new MachineInformationAgent();

        public static new MachineInformationAgent GetInstance()
        {
            return _shared;
        }
    }
}
