/*
 * Reports the fixed business line name for this product to the application.
 */
namespace Sage.PL.FK.Application
{
    using Sage.PL.App.Interfaces;

    public class ProductBusinessLine : IBusinessLine
    {
        /// <summary>
        /// Linia biznesowa
        /// </summary>
        public string Line => "Symfonia ERP";
    }
}
