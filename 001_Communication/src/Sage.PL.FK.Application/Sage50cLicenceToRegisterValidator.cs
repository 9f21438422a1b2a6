/*
 * An ILicenceToRegisterValidator implementation whose body is empty, adding no members or
 * behaviour.
 */
namespace Sage.PL.FK.Application
{
    using Sage.PL.OnlineLicencing.Interfaces;

    public class Sage50cLicenceToRegisterValidator : ILicenceToRegisterValidator
    {
    }
}
