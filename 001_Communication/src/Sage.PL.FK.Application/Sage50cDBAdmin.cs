/*
 * An IDBAdmin implementation whose body is empty, adding no members or behaviour.
 */
namespace Sage.PL.FK.Application
{
    using Sage.PL.Database.Interfaces;

    public class Sage50cDBAdmin : IDBAdmin
    {
    }
}
