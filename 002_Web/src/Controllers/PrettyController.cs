/*
 * Serves the simulation form filled with default parameters and, on post, runs the wave-packet
 * simulation and re-renders the same view with its output lines.
 */
using System.Web.Mvc;
using  Web.Models;
using Web;

namespace Web.Controllers
{
    public class PrettyController : Controller
    {
        public ActionResult Index()
        {
            ViewModel model = new ViewModel();
            model.Nx = 1001;
            model.Xmin = -10.0;
            model.Xmax = 10.0;
            model.Nt = 10000.0;
            model.dt = 0.001;
            model.A = -1.0;
            model.X0 = -5.0;
            model.F= 0.0 ;

            return View(model);
        }
        [HttpPost]
        public ActionResult Calculate(ViewModel model)
        {
            // Throws ArgumentException for out-of-range Nx, Nt or dt before any computation
            // starts.
            var pde = new Web.PDE(model);
            model.Values = pde.tdse();

            return View("Index",model);
        }


    }
}
