// Stand-in for System.Management (WMI): a class of root\cimv2 by name, and its instances from the model (WmiModel).
namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        private readonly string _className;

        public ManagementClass(string className)
        {
            _className = className;
        }

        public ManagementObjectCollection GetInstances() => new ManagementObjectCollection(WmiModel.Instances(@"root\cimv2", _className));

        public void Dispose()
        {
        }
    }
}
