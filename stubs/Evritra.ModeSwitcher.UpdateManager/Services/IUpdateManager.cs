// Stand-in for the maker's ModeSwitcher update manager library: the update manager's interface.
using System.Threading;

namespace Evritra.ModeSwitcher.UpdateManager.Services
{
    public interface IUpdateManager
    {
        void Start(CancellationToken token);
        void StopAndWait();
        void ApplyPendingUpdates();
    }
}
