/*
 * Loads a user by id through the user repository of the injected data access manager, inside the
 * caller's transaction. It returns the repository's success flag and hands back the user through
 * the out parameter.
 */
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class UserInteractor : BaseInteractor, IUserInteractor
    {
        public UserInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        public bool GetUser(long userId, SqlTransaction trx, out User user)
        {
            return DataAccessManager.UserRepository.GetUser(userId, trx, out user);
        }
    }
}
