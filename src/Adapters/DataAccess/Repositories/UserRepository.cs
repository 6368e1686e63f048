/*
 * Reads one user by id inside the caller's SqlTransaction, using the injected query text and
 * mapper, and reports errors by logging and returning false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class UserRepository : BaseRepository, IUserRepository
    {
        private IUserQuery Queries { get; }
        private IUserMapper Mappers { get; }

        public UserRepository(IUserQuery queries, IUserMapper mappers)
        {
            Queries = queries;
            Mappers = mappers;
        }

        /// <summary>
        /// The caller owns trx and its connection; the command is enlisted in that transaction, so
        /// the read runs as part of it.
        /// </summary>
        public bool GetUser(long userId, SqlTransaction trx, out User user)
        {
            user = new User();

            try
            {
                using (var command = new SqlCommand(Queries.GetUserQuery(), trx.Connection, trx))
                {
                    command.Parameters.Add("@pUserId", SqlDbType.BigInt).Value = userId;

                    using (var reader = command.ExecuteReader())
                    {
                        // If no row matches, the method returns true with a new User, so callers
                        // cannot tell a missing user from a found one by the result alone; only a
                        // mapper failure or exception returns false.
                        if (reader.Read() && !Mappers.MapperGetUser(reader, out user))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Message($@"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : userId: {userId}");
                Log.Exception(ex);
            }
            return false;
        }
    }
}
