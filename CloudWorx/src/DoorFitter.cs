/*
 * Adapts the rectangle fitter to doors: it supplies the door prompt and error texts from
 * resources, the OST_Doors category, and the door settings and family-choice forms, while
 * BaseRectangleFitter runs the fitting itself.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UIDialog;
using CloudWorx.UI;

namespace CloudWorx
{
    /// <summary>
    /// In manual mode Revit opens no transaction around the command, so the base class has to open
    /// its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DoorFitter : BaseRectangleFitter
    {
        private FitDoorForm mFitDoorForm;

        protected override string PickSeed { get { return ResManager.GetString(Resources.PickDoor1stSeed); } }
        protected override string Pick2ndSeed { get { return ResManager.GetString(Resources.PickDoor2ndSeed); } }
        protected override string FailedToFit { get { return ResManager.GetString(Resources.FailFitDoor); } }

        protected override string FailedDuringProcess
        {
            get
            {
                return ResManager.GetString(Resources.DoorFitterFailedDuringProcessMessage);
            }
        }
        protected override string NoFamilies { get { return ResManager.GetString(Resources.NoDoorFamilies); } }
        protected override BuiltInCategory Category { get { return BuiltInCategory.OST_Doors; } }

        protected override IRectangleFitSettings SettingsForm(RectangleFitterContainer data)
        {
            // The form is kept in mFitDoorForm as well as handed back to the base class as its
            // IRectangleFitSettings.
            mFitDoorForm = new FitDoorForm(data);
            return mFitDoorForm;
        }
        protected override IChooseFamilySymbolForm FamilySymbolForm(ChooseTypeFormContainer data)
        {
            return new DoorFamilyChooseForm(data);
        }
    }
}
