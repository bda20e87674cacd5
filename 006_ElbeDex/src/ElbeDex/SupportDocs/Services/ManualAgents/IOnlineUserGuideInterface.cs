/*
 * Contract for getting an online user guide link from a locale.
 */
using System.Threading.Tasks;

namespace ElbeDex.SupportDocs.Services.ManualAgents
{
    public interface IOnlineUserGuideInterface
    {
        Task<string> GetUserGuideLinkAsync(string locale);
    }
}
