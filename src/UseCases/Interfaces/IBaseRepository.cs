/*
 * Base of the repository interfaces, with one generic typed read from IDataReader columns.
 */
#region using

using System.Data;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
	/// <summary>
	/// IBaseRepository
	/// </summary>
	public interface IBaseRepository
	{
		T GetValue<T>(IDataReader Reader, string Field = null, int Index = -1);
	}
}
