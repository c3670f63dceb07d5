/*
 * Sets up the MVC site at start-up: global filters first, then a single route of
 * controller/action/id that defaults to Home/Index. Each new session stores the result of
 * Quarovel.CheckLicense under "CheckStatus".
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using AlertUpdate.Models;

namespace AlertUpdate
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }

        protected void Session_Start()
        {
            Session["CheckStatus"] = Quarovel.CheckLicense();
        }
    }
}
