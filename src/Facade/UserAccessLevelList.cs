using System.Collections.Generic;
using Tekla.DataSharing.DataTransfer;

namespace Tekla.DataSharing.Facade
{
  /// <summary>
  /// The user access level list
  /// </summary>
  public class UserAccessLevelList : List<IUserAccessLevel>, IUserAccessLevelList
  {
    /// <summary>
    /// Add the user access levels from the query result
    /// </summary>
    public void Append(IListUserAccessLevelsQueryResult queryResult)
    {
      // Adds after existing entries without clearing or deduplicating; appending one result twice
      // lists each level twice.
      foreach (Tekla.DataSharing.DataTransfer.UserAccessLevel userAccessLevel in queryResult.UserAccessLevelList)
      {
        // Order follows the query result.
        Add(DtToDsTypesFactory.CreateUserAccessLevel(userAccessLevel, queryResult.Users));
      }
    }
  }
}
