/*
 * Gives views two HtmlHelper extensions that read the action and controller of the current route:
 * one returns a CSS class when a link points at the current page, the other returns the action
 * name.
 */
using System.Web.Mvc;
using System.Web.Mvc.Html;

namespace AlertUpdate
{
    public static class HMTLHelperExtensions
    {
        /// <summary>
        /// A null or empty controller or action stands for the current one, so IsSelected() with no
        /// arguments returns the class. For example, IsSelected(action: "Index") while on
        /// Home/About returns an empty string.
        /// </summary>
        public static string IsSelected(this HtmlHelper html, string controller = null, string action = null, string cssClass = null)
        {
            if (string.IsNullOrEmpty(cssClass))
                cssClass = "active";

            string currentAction = (string)html.ViewContext.RouteData.Values["action"];
            string currentController = (string)html.ViewContext.RouteData.Values["controller"];

            if (string.IsNullOrEmpty(controller))
                controller = currentController;

            if (string.IsNullOrEmpty(action))
                action = currentAction;

            return controller == currentController && action == currentAction ?
                cssClass : string.Empty;
        }

        /// <summary>
        /// Returns the current action name as it is, for example "Index", or null when the route
        /// has no action value.
        /// </summary>
        public static string PageClass(this HtmlHelper html)
        {
            string currentAction = (string)html.ViewContext.RouteData.Values["action"];
            return currentAction;
        }
    }
}
