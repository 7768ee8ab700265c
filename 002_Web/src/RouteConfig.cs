/*
 * One route splits paths into controller, action and optional id. The bare site root falls back to
 * Pretty's Index action.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace Web
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.MapRoute(
                "Default",
                "{controller}/{action}/{id}",
                new { controller = "Pretty", action = "Index", id = UrlParameter.Optional });
        }
    }
}
