/*
 * Offers the base create-or-upgrade company logic as ICreateCompany, adding no members.
 */
namespace Sage.PL.FK.Application
{
    using Sage.PL.Company.Interfaces.Services;

    public class Sage50cCreateCompany : Sage50cCreateOrUpgradeCompany, ICreateCompany
    {
    }
}
