using System.Web.Mvc;
using OblaTro.BingYourMaps.Models;

namespace OblaTro.BingYourMaps.ViewModels
{
    /// <summary>
    /// The area editor's model: the part, whose fields are posted under their own names, and the map types to choose.
    /// </summary>
    public class EditBingMapsAreaViewModel
    {
        public BingMapsAreaPart Area { get; set; }
        public SelectList MapTypeList { get; set; }
    }
}
