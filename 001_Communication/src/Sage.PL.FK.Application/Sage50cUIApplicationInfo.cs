namespace Sage.PL.FK.Application
{
    using Sage.PL.App.Interfaces;

    /// <summary>
    ///     Informacje o aplikacji UI modułu Finanse i księgowość Sage50c.
    /// </summary>
    public class Sage50cUIApplicationInfo : Sage50cApplicationInfo, IUIApplicationInfo
    {
    }
}
