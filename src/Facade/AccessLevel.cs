/*
 * Access levels; Viewer, Editor and Owner rise in steps of 10.
 */
namespace Tekla.DataSharing.Facade
{
    public enum AccessLevel
    {
        NotDefined = 0,
        AccessDenied = 1,
        Viewer = 10,
        Editor = 20,
        Owner = 30,
    }
}
