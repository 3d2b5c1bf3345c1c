/*
 * Contract for a controller bound to a Revit session. It exposes the application, document, active
 * view, selection and a LogModel list, and declares operations to load and save settings, read,
 * save and filter data, execute, and check rows by index.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Garrolor.Coe.Models;
using View = Autodesk.Revit.DB.View;


namespace Garrolor.Coe.API
{
    public interface IController
    {
        #region Attribute

        UIApplication UiApp { get; set; }

        UIDocument UiDoc { get; set; }

        Autodesk.Revit.DB.Document Doc { get; set; }

        View ActiveView { get; set; }

        Autodesk.Revit.UI.Selection.Selection RvtSelection { get; set; }
        
        List<LogModel> Logs { get; set; }

        #endregion
        
        #region Method

        void LoadSettings();

        void SaveSettings();

        void Execute();

        void ReadData();

        void SaveData();

        void FilterData(string filter);

        void CheckedToSelected(int i);

        #endregion
    }
}
