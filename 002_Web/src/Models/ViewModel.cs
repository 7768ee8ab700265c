/*
 * Carries the simulation parameters between the form and PDE, and the result lines back to the
 * view; the DisplayName attributes set the form labels.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel;
namespace Web.Models
{
    public class ViewModel
    {
         [DisplayName("Zmienna Nx")]
        public int Nx { get; set; }

        [DisplayName("Zmienna xmin")]
        public double Xmin { get; set; }

        [DisplayName("Zmienna xmax")]
        public double Xmax { get; set; }

        [DisplayName("Zmienna nt")]
        public double Nt { get; set; }

        [DisplayName("Zmienna dt")]
        public double dt { get; set; }

        [DisplayName("Szerokość a")]
        public double A { get; set; }

        [DisplayName("Pozycja x0")]
        public double X0 { get; set; }

        [DisplayName("Wektor falowy f")]
        public double F { get; set; }

        /// <summary>
        /// Null until Calculate sets it; holds one tab-separated line per step with the index,
        /// time, norm and mean position.
        /// </summary>
        public List<string> Values { get; set; }

    }
}
