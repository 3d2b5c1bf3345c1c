using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garrolor.Coe.API;
using Garrolor.Coe.UI;
using SelviZa.Coexchange;
using SelviZa.CycloneModel.Geometry.Exchange;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Lets the user choose the coordinate system of a COE file that the import works in: none,
    /// the file's default, the named systems of its CoordSysMgr, or the current system of its view
    /// when that is not one of the saved ones (as CmImportCoe.CoordinateSystems lists them).
    /// </summary>
    public class ImportCoeCoord
    {
        public ImportCoeCoord()
        {
        }

        /// <summary>
        /// Shows the choice and returns the dialog result as an int (1 = OK). ucs is the chosen
        /// system's pose in file units, or the identity when the choice is cancelled.
        /// </summary>
        public int GetImportCoordSystem(IntPtr coeReader, out Transformation ucs)
        {
            ucs = new Transformation();
            List<CoeNamedUcs> systems = ReadCoordinateSystems(coeReader);
            using var form = new ImportCoeCoordForm(systems);
            DialogResult result = form.ShowDialog(ProcessFocus.GetCurrentProcessHandle());
            if (result == DialogResult.OK && form.Selected != null)
            {
                ucs = new Transformation((Point3D)form.Selected.Translation, form.Selected.Rotation);
            }
            return (int)result;
        }

        /// <summary>
        /// The systems of the file, "_NONE_" first. An entry equal to the view's current system is
        /// marked current; when none is, that system is added as "_UNSAVED CS_".
        /// </summary>
        internal static List<CoeNamedUcs> ReadCoordinateSystems(IntPtr coeReader)
        {
            var systems = new List<CoeNamedUcs>
            {
                new CoeNamedUcs { Name = "_NONE_", Alias = "<None>", IsCurrent = true },
            };
            if (coeReader == IntPtr.Zero)
            {
                return systems;
            }

            IntPtr modelSpace = CoeUtils.CoerReadNamedObject(coeReader, "ModelSpace", 0);
            if (modelSpace != IntPtr.Zero)
            {
                if (CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(modelSpace, "defCoordSys", 0), out IntPtr pose) == 1 && pose != IntPtr.Zero)
                {
                    systems[0].IsCurrent = false;
                    systems.Add(NamedUcs("_DEFAULT_", "<Default>", true, pose));
                }
                CoeUtils.CoeoUnRef(ref modelSpace);
            }

            if (CoeUtils.CoerGetNamedObjectCount(coeReader, "CoordSysMgr", out uint managers) == 1)
            {
                for (uint i = 0; i < managers; ++i)
                {
                    IntPtr manager = CoeUtils.CoerReadNamedObject(coeReader, "CoordSysMgr", i);
                    if (manager == IntPtr.Zero)
                    {
                        continue;
                    }
                    uint count = 0;
                    if (CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(manager, "coordSysList", 0), out IntPtr list) == 1)
                    {
                        CoeUtils.CoeoGetParamCount(list, out count);
                    }
                    for (uint j = 0; j < count; ++j)
                    {
                        IntPtr param = CoeUtils.CoeoGetParam(list, j);
                        string name = CoeUtils.CoepGetName(param);
                        if (CoeUtils.CoepGetCoecObject(param, out IntPtr pose) == 1 && pose != IntPtr.Zero)
                        {
                            systems.Add(NamedUcs(name, name, false, pose));
                        }
                    }
                    CoeUtils.CoeoUnRef(ref manager);
                }
            }

            IntPtr view = CoeUtils.CoerReadNamedObject(coeReader, "ModelSpaceView", 0);
            if (view != IntPtr.Zero)
            {
                var current = new CoeNamedUcs { Name = "_UNSAVED CS_", Alias = "<Unsaved CS>", IsCurrent = true };
                if (CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(view, "currCoordSys", 0), out IntPtr pose) == 1 && pose != IntPtr.Zero)
                {
                    current = NamedUcs(current.Name, current.Alias, true, pose);
                }
                var matches = systems.Where(s => s.Rotation.Equals(current.Rotation) && s.Translation == current.Translation).ToList();
                matches.ForEach(s => s.IsCurrent = true);
                if (matches.Count == 0)
                {
                    systems[0].IsCurrent = false;
                    systems.Add(current);
                }
                CoeUtils.CoeoUnRef(ref view);
            }
            return systems;
        }

        private static CoeNamedUcs NamedUcs(string name, string alias, bool isCurrent, IntPtr pose)
        {
            CoeImport.CoepGetCoordTrans(pose, out Point3D origin, out Quaternion rotation);
            return new CoeNamedUcs { Name = name, Alias = alias, IsCurrent = isCurrent, Rotation = rotation, Translation = (Vector3D)origin };
        }
    }

    /// <summary>
    /// The list of coordinate systems with OK and Cancel; the last current system is selected.
    /// </summary>
    internal class ImportCoeCoordForm : Form
    {
        private readonly List<CoeNamedUcs> _systems;
        private readonly ListBox _list;

        public CoeNamedUcs Selected => _list.SelectedIndex >= 0 ? _systems[_list.SelectedIndex] : null;

        public ImportCoeCoordForm(List<CoeNamedUcs> systems)
        {
            _systems = systems;
            Text = "Coordinate System";
            Tag = "Coordinate System";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 220);
            _list = new ListBox { Location = new Point(10, 10), Size = new Size(280, 160) };
            foreach (var system in systems)
            {
                _list.Items.Add(system.Alias);
            }
            _list.SelectedIndex = systems.FindLastIndex(s => s.IsCurrent);
            var ok = new Button { Text = "OK", Tag = "OK", Location = new Point(134, 184), Size = new Size(75, 25), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Tag = "Cancel", Location = new Point(215, 184), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { _list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            WindowHandle.FixDisplayScaling(this);
            ControlLocalizator.Localize(this);
            ColorsManager.ChangeTheme(this);
        }
    }
}
