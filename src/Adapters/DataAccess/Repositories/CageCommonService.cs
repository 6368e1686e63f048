/*
 * Exposes the gaming-hall and TITO mode checks through an injectable interface by forwarding each
 * call to static WELVOLIA.Common helpers.
 */
using Bralavia.Business.Cage.UseCases.Interfaces;
using WELVOLIA.Common;
using WELVOLIA.Common.TITO;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CageCommonService : ICageCommonService
    {
        public CageCommonService()
        {
        }


        public bool IsGamingHallModeEnabled()
        {
            return WELVOLIA.Common.Misc.IsGamingHallModeEnabled();
        }

        public bool IsTitoMode()
        {
            return WELVOLIA.Common.TITO.Utils.IsTitoMode();
        }
    }
}
