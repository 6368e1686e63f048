#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// Reads one user inside the caller's transaction.
    /// </summary>
    public interface IUserInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetUser
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="trx"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        bool GetUser(long userId, SqlTransaction trx, out User user);
    }
}
