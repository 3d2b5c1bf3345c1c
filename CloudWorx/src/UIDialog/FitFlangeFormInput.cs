using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// Represents the input for the <see cref="FitFlangeForm"/>
    /// </summary>
    public class FitFlangeFormInput
    {
        /// <summary>
        /// Gets <see cref="Units"/>
        /// </summary>
        public Units Units => Document.GetUnits();

        /// <summary>
        /// Gets or sets the <see cref="Document"/>
        /// </summary>
        public Document Document { get; set; }
        
        /// <summary>
        /// Gets or sets the <see cref="Autodesk.Revit.DB.Level"/>
        /// </summary>
        public List<Level> Levels { get; set; }
        
        /// <summary>
        /// Gets or sets the <see cref="Family"/>'s
        /// </summary>
        public List<System.Tuple<Family, FlangeType>> Families { get; set; }
    }
}
