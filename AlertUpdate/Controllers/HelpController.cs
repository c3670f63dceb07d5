/*
 * Serves the help pages. Each action takes no input and returns the view with the same name as the
 * action, so a new help page needs only a parameterless action and a view of matching name.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace AlertUpdate.Controllers
{
    public class HelpController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult BasicAlert()
        {
            return View();
        }

        public ActionResult AdvancedAlert()
        {
            return View();
        }

        public ActionResult ResolutionStates()
        {
            return View();
        }

        public ActionResult SecureWebsite()
        {
            return View();
        }

        public ActionResult CustomizeWebsite()
        {
            return View();
        }

        public ActionResult Upgrade()
        {
            return View();
        }



    }
}
