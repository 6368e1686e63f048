/*
 * Declares a lookup of a user by id inside a given SqlTransaction, with the user returned through
 * an out parameter.
 */
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface IUserRepository
    {
        bool GetUser(
            long userId,
            SqlTransaction trx,
            out User user);
    }
}
