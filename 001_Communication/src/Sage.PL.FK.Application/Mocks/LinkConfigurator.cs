/*
 * An ILinkConfigurator implementation whose body is empty, adding no behaviour.
 */
using Sage.PL.App.Interfaces.Links;

namespace Sage.PL.FK.Application.Mocks
{
    public class LinkConfigurator : ILinkConfigurator
    {
    }
}
