/*
 * Builds the SQL text that reads one user's id, login name and full name from GUI_USERS; the
 * caller binds @pUserId and runs it.
 */
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class UserQuery : BaseQuery, IUserQuery
    {
        /// <summary>
        /// Gets the username based on user id
        /// </summary>
        /// <returns></returns>
        public string GetUserQuery()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" SELECT   GU_USER_ID            ");            
            sb.AppendLine("        , GU_USERNAME           ");
            sb.AppendLine("        , GU_FULL_NAME          ");
            sb.AppendLine("   FROM   GUI_USERS             ");
            // Filtering on the user id returns no row when the id is unknown.
            sb.AppendLine("  WHERE   GU_USER_ID = @pUserId ");

            return sb.ToString();
        }
    }

}
